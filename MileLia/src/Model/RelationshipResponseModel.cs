/*
 * Models the reply to a relationship request. It echoes the type, source and target, and adds the
 * new id and creation time. An errors list sits beside the data.
 */
using System;
using System.Collections.Generic;

namespace MileLia.Model
{
    public class RelationshipResponseModel
    {
        public RelationshipResponseModel() { }
        public class Data
        {
            public string id { get; set; }
            public string relationship_type { get; set; }
            public string source { get; set; }
            public string target { get; set; }
            public DateTime created_at { get; set; }
        }

        public class RootObjectRelationshipResponse
        {
            public Data data { get; set; }
            /// <summary>
            /// Sits alongside data rather than replacing it, so a reader has to check both to tell
            /// success from failure.
            /// </summary>
            public List<Error> errors { get; set; }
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
