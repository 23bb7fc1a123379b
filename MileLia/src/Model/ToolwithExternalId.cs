/*
 * Same tool entry shape as ToolsDashboard, but the root holds only the data list and no page
 * links.
 */
using System;
using System.Collections.Generic;
namespace MileLia.Model
{
    public class ToolwithExternalId
    {
        public ToolwithExternalId() { }
        public class Attributes
        {
            public string model_number { get; set; }
            public string serial_number { get; set; }
            public string display_firmware { get; set; }
            public string tr_calibration { get; set; }
            public string remarks { get; set; }
            public string site_id { get; set; }
            public long created_by { get; set; }
        }

        public class Datum
        {
            public string type { get; set; }
            public string id { get; set; }
            /// <summary>
            /// Gives an entry an outside identifier alongside the id, and is held as a separate
            /// string field.
            /// </summary>
            public string external_id { get; set; }
            public Attributes attributes { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }

        public class RootObjectToolwithExternalid
        {
            /// <summary>
            /// Left null unless assigned, so an empty result has to be told apart from an unset
            /// one.
            /// </summary>
            public List<Datum> data { get; set; }
        }
    }
}
