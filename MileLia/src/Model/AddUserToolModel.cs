/*
 * RootObjectUserTool is the result of ServiceRequest.AddTooltoUser and AddTooltoSite. It wraps one
 * relationship record with its type, source and target ids and creation time.
 */
using System;
namespace MileLia.Model
{
    public class AddUserToolModel
    {
        public AddUserToolModel()
        {
        }
        public class Data
        {
            public string id { get; set; }
            public string relationship_type { get; set; }
            public string source { get; set; }
            public string target { get; set; }
            public DateTime created_at { get; set; }
        }

        public class RootObjectUserTool
        {
            public Data data { get; set; }
        }
    }
}
