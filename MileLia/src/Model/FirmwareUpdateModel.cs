/*
 * Holds one firmware file entry: its name, its size kept as text rather than a number, and a flag
 * for whether it has been downloaded.
 */
namespace MileLia.Model
{
    public class FirmwareUpdateModel
    {
        #region Public Properties
       
        public string Filename { get; set; }
        public string Size { get; set; }
        public bool isDownloaded { get; set; }
        #endregion
    }
}
