/*
 * Models a list of organizations. The root holds the list, the previous and next page values, and
 * a count. Each organization carries ids, name, sharing flags, domain names, tags, timestamps and
 * a nested block of custom fields. Many custom fields are typed object, so any value or null fits.
 */
using System;
using System.Collections.Generic;

namespace MileLia.Model
{
    public class OrganisationModel
    {
        public OrganisationModel() { }

        /// <summary>
        /// The booleans here default to false when left unset. The object-typed members stay null
        /// unless something assigns them.
        /// </summary>
        public class OrganizationFields
        {
            public object address_line { get; set; }
            public bool asc_for_ergo { get; set; }
            public bool asc_for_ess { get; set; }
            public bool asc_for_ile { get; set; }
            public bool asc_for_industrial { get; set; }
            public bool asc_for_pf { get; set; }
            public bool asc_for_vehicle_repair { get; set; }
            public object asc_rating { get; set; }
            public object authorized_service_center { get; set; }
            public object city { get; set; }
            public bool distributor { get; set; }
            public bool istore_account_1 { get; set; }
            public object oracle_account_ { get; set; }
            public object organisation_language { get; set; }
            public object phone_number { get; set; }
            public object postal_code { get; set; }
            public object primary_bill_to_address { get; set; }
            public object primary_bill_to_site_number { get; set; }
            public object region { get; set; }
            public object shipping_preference { get; set; }
            public object tavant_account_number { get; set; }
            public object tavant_bu { get; set; }
            public object tavant_customer_name { get; set; }
            public object us_state { get; set; }
        }

        public class Organization
        {
            public string url { get; set; }
            public long id { get; set; }
            public string name { get; set; }
            public bool shared_tickets { get; set; }
            public bool shared_comments { get; set; }
            public object external_id { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
            public List<string> domain_names { get; set; }
            public string details { get; set; }
            public string notes { get; set; }
            public object group_id { get; set; }
            public List<object> tags { get; set; }
            public OrganizationFields organization_fields { get; set; }
        }

        public class RootObjectOrganisation
        {
            /// <summary>
            /// Holds the organizations of one page only. next_page and previous_page are typed
            /// object, so their shape is left to whoever reads them.
            /// </summary>
            public List<Organization> organizations { get; set; }
            public object next_page { get; set; }
            public object previous_page { get; set; }
            /// <summary>
            /// Count is set separately from the list, so it need not equal organizations.Count for
            /// the page held here.
            /// </summary>
            public int count { get; set; }
        }
    }
}
