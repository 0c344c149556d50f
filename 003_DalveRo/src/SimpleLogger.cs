/*
 * Appends timestamped lines to a text file. Once the file passes 1 MiB, it copies the file to a
 * timestamped file beside it and empties the original. Until initialise succeeds with a non-empty
 * path, log writes nothing.
 */
using System;
using System.IO;

namespace DalveRo {
	public sealed class SimpleLogger : ILogger {
		private const Int64 kLogFileSizeLimit = 1048576;

		private string fFilePath;

		#region ILogger Members
		/// <summary>
		/// Creates a missing directory; if it still does not exist afterwards, the path is not kept
		/// and logging stays disabled.
		/// </summary>
		public void initialise(string filePath) {
			if (string.IsNullOrEmpty(filePath)) return;

			// Ensure directory exists

			string dirPath = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(dirPath)) {
				DirectoryInfo theDir = new DirectoryInfo(dirPath);
				if (!theDir.Exists) {
					theDir.Create();
				}
			}

			if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath)) return;

			fFilePath = filePath;
		}

		public void log(int level, String text) {
			if (string.IsNullOrEmpty(fFilePath)) return;

			TextWriter textWriter = null;

			// The file is opened and closed for every line, and the size check runs after each
			// write.
			using (TextWriter tw = textWriter = new StreamWriter(fFilePath, true)) {
				string logText = Convert.ToString(DateTime.Now) + " : " + text;
				textWriter.WriteLine(logText);
			}
			tryBackupLog();
		}
		#endregion

		private void tryBackupLog() {
			if (isLogFileSizeOverLimit()) {
				copyLogFile();
				purgeCurrentLogFile();
			}
		}

		private bool isLogFileSizeOverLimit() {
			FileInfo logFileInfo = new FileInfo(fFilePath);
			return (logFileInfo.Length > kLogFileSizeLimit);
		}

		private void copyLogFile() {
			DateTime date = DateTime.Now;
			FileInfo logFileInfo = new FileInfo(fFilePath);
			// For a log named log.txt the copy is log.txt_ followed by the short date and the long
			// time, then .txt. Slashes become dots, spaces become underscores and colons become
			// dots, and the exact text follows the current culture.
			string newFilename = logFileInfo.Name + "_" + date.ToShortDateString().Replace('/', '.') + "_" + date.ToLongTimeString().Replace(' ', '_').Replace(':', '.') + ".txt";
			string newFilepath = logFileInfo.DirectoryName + "\\" + newFilename;
			System.IO.File.Copy(fFilePath, newFilepath, true);
		}

		private void purgeCurrentLogFile() {
			using (StreamWriter sw = new StreamWriter(fFilePath, false)) {
				sw.Write("");
			}
		}
	}
}
