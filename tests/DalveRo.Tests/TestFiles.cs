using System;
using System.IO;

namespace DalveRo.Tests
{
    internal static class TestFiles
    {
        public static string NewFolder()
        {
            // Each call gives an empty folder under the temp path with a unique name, so tests
            // never share files.
            string dir = Path.Combine(Path.GetTempPath(), "dalvero-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
