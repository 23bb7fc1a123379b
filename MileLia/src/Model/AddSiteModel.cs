/*
 * Nested classes describe the result of creating a site record. RootObjectAddSite wraps a Data
 * record or a list of Error entries, and Data carries the site's Attributes along with its ids and
 * timestamps. ServiceRequest.CreateSite returns this type as HttpServices.CreateSite produces it.
 */
using System;
namespace MileLia.Model
{
    public class AddSiteModel
    {
        public AddSiteModel()
        {
        }
        
        public class Attributes
        {
            public string site_name { get; set; }
            public long organization_id { get; set; }
            public long created_by { get; set; }
        }

        public class Data
        {
            public string type { get; set; }
            public string id { get; set; }
            public string external_id { get; set; }
            public Attributes attributes { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }

        public class RootObjectAddSite
        {
            public Data data { get; set; }
            /// <summary>
            /// Both data and errors are reference types that stay null unless assigned, so a caller
            /// should check each before reading it.
            /// </summary>
            public System.Collections.Generic.List<Error> errors { get; set; }
        }
        public class Error
        {
            public string code { get; set; }
            public string status { get; set; }
            public string title { get; set; }
            public string detail { get; set; }
        }
    }
}
