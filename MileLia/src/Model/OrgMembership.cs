/*
 * Models a membership response. It links a user id to an organization id, with timestamps, and
 * sits under an organization_membership wrapper.
 */
using System;

namespace MileLia.Model
{
    public class OrgMembership
    {
        public OrgMembership() { }
        public class OrganizationMembership
        {
            public string url { get; set; }
            public long id { get; set; }
            public long user_id { get; set; }
            public long organization_id { get; set; }
            /// <summary>
            /// The @ prefix lets the C# keyword default be used as the property name. Its object
            /// type accepts any value, including null.
            /// </summary>
            public object @default { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }

        public class RootObjectOrgMembershipResponse
        {
            public OrganizationMembership organization_membership { get; set; }
        }
    }
}
