/*
 * Nested classes describe a tool record. ServiceRequest.AddTool both sends a RootObjectAddTool and
 * returns one. It holds a Data record whose Attributes give the tool's model and serial numbers,
 * display firmware, calibration and remarks, or a list of Error entries.
 */
using System;
namespace MileLia.Model
{
    public class AddToolModel
    {
        public AddToolModel()
        {
        }
        public class Attributes
        {
            public string model_number { get; set; }
            public string serial_number { get; set; }
            public string display_firmware { get; set; }
            public string tr_calibration { get; set; }
            public string remarks { get; set; }
            /// <summary>
            /// site_id is a string while created_by is a long, so ids taken from one field cannot
            /// be assigned to the other without conversion.
            /// </summary>
            public string site_id { get; set; }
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

        public class RootObjectAddTool
        {
            public Data data { get; set; }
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
