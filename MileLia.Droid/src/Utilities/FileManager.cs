/*
 * Reads, writes and checks text files inside an app folder on external storage. Every path goes
 * through CreatePathToFile, which creates the app folder and the named subfolder on demand, so
 * even a read or an existence check can create empty directories. AvailableSpace reports a size
 * for the external storage volume.
 */
using System.IO;
using System.Threading.Tasks;
using MileLia.Interface;

namespace MileLia.Droid.Utilities
{
	public class FileManager : IFileManager
	{

		static string APP_DIR = "MileLia";
		public static readonly string BACKUP = "Backup";
		public static readonly string CONFIGURATION = "Configurations";
		public static readonly string AUDIT_LOGS= "AuditLogs";
		public static readonly string CYCLE_LOGS = "CycleLogs";
		public static readonly string CRASH_LOGS = "CrashLogs";
		public static readonly string LOGS = "LOGS";
		static readonly string FIRMWARE = "Firmware";

		public FileManager()
		{
		}

		public async Task<string> LoadFile(string foldername, string filename)
		{
			// File.OpenText throws FileNotFoundException if the file is absent, though the folders
			// now exist.
			var path = CreatePathToFile(foldername, filename);

			using (var sr = File.OpenText(path))
			{
				return await sr.ReadToEndAsync();
			}
		}

		public async Task SaveFile(string foldername, string filename, string text)
		{
			var path = CreatePathToFile(foldername, filename);

			// CreateText overwrites an existing file of the same name.
			using (var sw = File.CreateText(path))
			{
				// write some content
				await sw.WriteAsync(text);
			}
		}

		public bool IsFileExists(string foldername, string filename)
		{
			return File.Exists(CreatePathToFile(foldername, filename));
		}


		public string AvailableSpace()
		{
			var stat = new Android.OS.StatFs(Android.OS.Environment.ExternalStorageDirectory.Path);
			// Block size times the total block count gives the volume's capacity, not its free
			// space. For example, 4096 × 1,000,000 is 4,096,000,000 bytes before FileSizeSuffix
			// formats it.
			return Utility.FileSizeSuffix((long)stat.BlockSizeLong * (long)stat.BlockCountLong);
		}

		#region Private Methods 
		public string CreatePathToFile(string foldername, string filename)
		{
			return Path.Combine(GetDirPath(foldername), filename);
		}

		string GetAppDirectoryPath()
		{
			// Check if App directory exists in external storage
			string appDir = Android.OS.Environment.ExternalStorageDirectory?.ToString() + Java.IO.File.Separator + APP_DIR;

			// if app dir doesn't exist, create it
			if (!Directory.Exists(appDir))
			{
				Directory.CreateDirectory(appDir);
			}

			return appDir;
		}

		string GetDirPath(string foldername)
		{
			// For foldername "Backup", this is the external storage path + "/MileLia/Backup".
			string dirPath = GetAppDirectoryPath() + Java.IO.File.Separator + foldername;

			// if directory doesn't exist, create it
			if (!Directory.Exists(dirPath))
			{
				Directory.CreateDirectory(dirPath);
			}

			// Builds the same path a second way, calling GetAppDirectoryPath again.
			return Path.Combine(GetAppDirectoryPath(), foldername);
		}

		#endregion
	}
}
