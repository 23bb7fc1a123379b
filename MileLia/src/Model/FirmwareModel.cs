namespace MileLia.Model
{
    /// <summary>
    /// Help-center article list of one firmware label; each article's attachments hold the files.
    /// </summary>
    public class FirmwareModel
    {
        public class Article
        {
            public long id { get; set; }
            public string name { get; set; }
        }
    }
}
