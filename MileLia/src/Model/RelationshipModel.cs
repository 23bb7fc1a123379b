/*
 * Request body linking a source to a target under a relationship type, all as strings, wrapped in
 * a data property.
 */
namespace MileLia.Model
{
    public class RelationshipModel
    {
        public RelationshipModel() { }
        public class Data
        {
            public string relationship_type { get; set; }
            public string source { get; set; }
            public string target { get; set; }
        }

        public class RootObjectRelationship
        {
            public Data data { get; set; }
        }
    }
}
