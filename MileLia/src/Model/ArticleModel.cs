/*
 * RootObjectArticle holds the attachment list of a help-centre article, one ArticleAttachment per
 * file, each with file names, URLs, content type, size, an inline flag and timestamps.
 * ServiceRequest.ArticleData returns that list for one article id.
 */
using System;
using System.Collections.Generic;

namespace MileLia.Model
{
    public class ArticleModel
    {
        public class ArticleAttachment
        {
            public long id { get; set; }
            public string url { get; set; }
            public long article_id { get; set; }
            public string display_file_name { get; set; }
            public string file_name { get; set; }
            public string content_url { get; set; }
            public string relative_path { get; set; }
            public string content_type { get; set; }
            public int size { get; set; }
            public bool inline { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }

        public class RootObjectArticle
        {
            public List<ArticleAttachment> article_attachments { get; set; }
        }
    }

}
