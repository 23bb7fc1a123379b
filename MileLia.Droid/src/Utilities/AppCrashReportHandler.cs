/*
 * Records crashes as Java's uncaught exception handler: a single lazily created instance formats a
 * timestamped message with the stack trace, then writes it to a crash log file only when debug
 * logging is on.
 */
using Android.Runtime;
using Android.Util;
using Java.Lang;
using IUncaughtExceptionHandler = Java.Lang.Thread.IUncaughtExceptionHandler;
using System;

namespace MileLia.Droid.Utilities
{
	/// <summary>
	/// This class is used to handle the App crashes
	/// </summary>
	public class AppCrashReportHandler:Java.Lang.Object,IUncaughtExceptionHandler
	{
		private static AppCrashReportHandler AppCrashRptHandler;
		/// <summary>
		/// Creates the instance on the first call and returns that same instance on later calls.
		/// </summary>
		public static AppCrashReportHandler GetInstance()
		{
			if (AppCrashRptHandler == null)
			{
				AppCrashRptHandler = new AppCrashReportHandler();
			}
			return AppCrashRptHandler;
		}

		public void UncaughtException(Thread t, Throwable e)
		{
			try
			{ 
				// When the stack trace is null or empty, the full exception text is written
				// instead.
				string ErrorMessage = string.Format
				(
					"Time: {0}\r\nError: Unhandled Exception\r\n{1}\n\n",
					DateTime.Now, string.IsNullOrEmpty(e.StackTrace) ? e.ToString() : e.StackTrace
				);
				SaveToFile(ErrorMessage);
			}
			catch (Java.Lang.Exception e2)
			{
				Log.Debug("Exception", e2.ToString());
			}
		}

		/// <summary>
		/// Function used to save message to file
		/// </summary>
		/// <param name="ErrorMessage">message</param>
		private void SaveToFile(string ErrorMessage)
		{
			string fileName;
			FileManager fileManager;
			try
			{
				if (Constants.SAVE_DEBUG_LOGS)
				{
					fileManager = new FileManager();
					// Names are stamped to the minute, so a second crash within the same minute
					// rewrites that file and keeps only the later message.
					fileName = "CrashLog_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
					System.IO.File.WriteAllText(fileManager.CreatePathToFile(FileManager.CRASH_LOGS, fileName), ErrorMessage);
				}
			}
			catch (Java.Lang.Exception e)
			{
				Log.Debug("Exception", e.ToString());
			}
		}
	}
}
