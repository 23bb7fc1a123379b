/*
 * Request-side counterpart of the membership model, carrying only the user id and organization id.
 */
namespace MileLia.Model
{
    public class OrgMembershipinput
    {
        public OrgMembershipinput() { }
        /// <summary>
        /// This nested type is separate from OrgMembership.OrganizationMembership despite sharing
        /// its simple name. The enclosing class keeps the two apart.
        /// </summary>
        public class OrganizationMembership
        {
            public long user_id { get; set; }
            public long organization_id { get; set; }
        }

        public class RootObjectOrgMembershipinput
        {
            public OrganizationMembership organization_membership { get; set; }
        }
    }
}
