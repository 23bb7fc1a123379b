/*
 * RootObjectAddOrganization is what ServiceRequest.CreateOrganisation and FetchUserOrganization
 * return. It wraps one Organization with its id, name, sharing flags, timestamps, domain names,
 * tags, notes and an OrganizationFields block of custom fields. Most custom fields are typed
 * object, so callers must check the runtime type and null before treating a value as a string or
 * number.
 */
using System;
using System.Collections.Generic;

namespace MileLia.Model
{
    public class CreateOrganization
    {
        public CreateOrganization()
        {
        }
    
        /// <summary>
        /// The boolean fields are value types and read false when never set, while the object
        /// fields read null, so an unset flag cannot be told from a false one.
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
            /// <summary>
            /// id is a long, the same type ServiceRequest takes when it formats an organisation id
            /// into a URL, e.g. api/v2/organizations/7.json for id 7.
            /// </summary>
            public long id { get; set; }
            public string name { get; set; }
            public bool shared_tickets { get; set; }
            public bool shared_comments { get; set; }
            public object external_id { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
            public List<object> domain_names { get; set; }
            public object details { get; set; }
            public object notes { get; set; }
            public object group_id { get; set; }
            public List<object> tags { get; set; }
            public OrganizationFields organization_fields { get; set; }
        }

        public class RootObjectAddOrganization
        {
            public Organization organization { get; set; }
        }
    }
}
