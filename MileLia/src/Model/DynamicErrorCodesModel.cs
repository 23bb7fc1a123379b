/*
 * One page of error-code records. RootObjectDynamicErrorCode holds Datum entries, each with a code
 * and its description, plus Links to the neighbouring pages. ServiceRequest.Dynamicerrorcodes
 * fetches the first page and getnextDynamicerrorcodes fetches a further page from a path.
 */
using System;
using System.Collections.Generic;

namespace MileLia.Model
{
    public class DynamicErrorCodesModel
    {
        public DynamicErrorCodesModel()
        {
        }   
        public class Attributes
        {
            public string error_code { get; set; }
            public string code_description { get; set; }
            public object created_by { get; set; }
            public object updated_by { get; set; }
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

        /// <summary>
        /// previous and next are typed object, so callers must test for null and the runtime type
        /// before using either as a path.
        /// </summary>
        public class Links
        {
            public object previous { get; set; }
            public object next { get; set; }
        }

        public class RootObjectDynamicErrorCode
        {
            public List<Datum> data { get; set; }
            public Links links { get; set; }
        }
    }
}
