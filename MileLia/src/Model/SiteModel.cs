/*
 * Models a page of sites, each with ids, a type, attributes and timestamps, plus previous and next
 * links.
 */
using System;
using System.Collections.Generic;

namespace MileLia.Model
{
    public class SiteModel
    {
        public SiteModel() { }
        public class Attributes
        {
            public string site_name { get; set; }
            /// <summary>
            /// Typed object, not long as in SiteInput, so any value read for the creator is kept as
            /// is.
            /// </summary>
            public object created_by { get; set; }
            /// <summary>
            /// Nullable here, unlike the plain long in SiteInput, so a site with no organization id
            /// can be held as null.
            /// </summary>
            public long? organization_id { get; set; }
        }

        public class Datum
        {
            public string type { get; set; }
            public string id { get; set; }
            public string external_id { get; set; }
            public Attributes attributes { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }

        public class Links
        {
            public object previous { get; set; }
            public object next { get; set; }
        }

        public class RootObjectSite
        {
            public List<Datum> data { get; set; }
            public Links links { get; set; }
        }
    }
}
