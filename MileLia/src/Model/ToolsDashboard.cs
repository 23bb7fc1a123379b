/*
 * Models a page of tools. Each entry carries model and serial numbers, display firmware,
 * calibration, remarks, site id and creator, plus ids and timestamps. Previous and next links come
 * with the page.
 */
using System;
using System.Collections.Generic;

namespace MileLia.Model
{
    public class ToolsDashboard
    {
        public ToolsDashboard() { }
        public class Attributes
        {
            public string model_number { get; set; }
            public string serial_number { get; set; }
            public string display_firmware { get; set; }
            /// <summary>
            /// Calibration is text here, not a number or date, so it keeps whatever format it
            /// arrives in.
            /// </summary>
            public string tr_calibration { get; set; }
            public string remarks { get; set; }
            /// <summary>
            /// Kept as a string, while site ids in SiteInput use long for the organization, so a
            /// value may need conversion when matched.
            /// </summary>
            public string site_id { get; set; }
            public long created_by { get; set; }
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

        public class RootObjectToolsDashboard
        {
            public List<Datum> data { get; set; }
            public Links links { get; set; }
        }
    }
}
