/*
 * Request body for creating a site. It carries the site name, owning organization id and creator
 * id under attributes, plus a type and an external id.
 */
namespace MileLia.Model
{
    public class SiteInput
    {
        public SiteInput() { }
        public class Attributes
        {
            public string site_name { get; set; }
            public long organization_id { get; set; }
            public long created_by { get; set; }
        }

        public class Data
        {
            public string type { get; set; }
            public string external_id { get; set; }
            public Attributes attributes { get; set; }
        }

        public class RootObjectSiteInput
        {
            public Data data { get; set; }
        }
    }
}
