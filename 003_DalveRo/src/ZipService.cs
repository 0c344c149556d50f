/*
 * A single shared instance packs a list of local files into a new zip archive using SharpZipLib at
 * the highest compression level. Each existing file is read whole into memory and written as one
 * entry named by its file name alone. Paths ending in "/" and paths that do not exist are skipped.
 */
using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
namespace DalveRo
{
    public sealed class ZipService
    {
        static ZipService instance = new ZipService();
        public static ZipService Instance
        {
            get
            {
                return instance;
            }
        }

        public bool ZipFiles(ArrayList filesToZip, string zipFilePath)
        {
            // File.Create overwrites any archive already at zipFilePath.
            using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFilePath)))
            {
                s.SetLevel(9); // 0 - store only to 9 - means best compression

                foreach (string file in filesToZip)
                {
                    if (!file.EndsWith(@"/") && File.Exists(file))
                    {
                        // Only the file name is kept, e.g. C:\a\b.xml becomes b.xml.
                        ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                        s.PutNextEntry(entry);

                        using (FileStream fs = File.OpenRead(file))
                        {
                            // The whole file is buffered in memory at once, so the largest input
                            // sets the peak memory use.
                            byte[] buffer = new byte[fs.Length];
                            fs.Read(buffer, 0, buffer.Length);
                            s.Write(buffer, 0, buffer.Length);
                            fs.Close();
                        }
                    }
                }

                s.Finish();
                s.Close();
            }

            // Returns true whenever no exception occurs; I/O and zip errors propagate to the
            // caller.
            return true;
        }
    }
}
