/*
 * Models a page of user-tool relationships, each with an id, a target and a reference, plus
 * previous and next links.
 */
using System.Collections.Generic;

namespace MileLia.Model
{
    public class UserToolRelationship
    {
        public UserToolRelationship() { }
        public class Datum
        {
            public string id { get; set; }
            public string target { get; set; }
            /// <summary>
            /// The @ prefix lets the C# keyword ref serve as the property name.
            /// </summary>
            public string @ref { get; set; }
        }

        public class Links
        {
            public object previous { get; set; }
            public object next { get; set; }
        }

        public class RootObjectUserToolRelationship
        {
            public List<Datum> data { get; set; }
            public Links links { get; set; }
        }
    }
}
