/*
 * Request body for an organization: a single name wrapped under an organization property.
 */
namespace MileLia.Model
{
    public class OrganisationInput
    {
        public OrganisationInput() { }
        public class Organization
        {
            public string name { get; set; }
        }

        public class RootObjectOrganisationInput
        {
            public Organization organization { get; set; }
        }
    }
}
