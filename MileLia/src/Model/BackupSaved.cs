/*
 * Holds a metadata string paired with the data string it describes.
 */
namespace MileLia.Model
{
    public class BackupSaved
    {
        public string MetaData { get; set; }
        public string ActualData { get; set; }
    }
}
