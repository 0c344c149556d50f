/*
 * Checks that a log file named without any folder is written relative to the current directory and
 * receives the logged text. The random name avoids clashes, and the file is deleted even when the
 * assertion fails.
 */
using System;
using System.IO;
using Xunit;

namespace DalveRo.Tests
{
    public class SimpleLoggerTests
    {
        [Fact]
        public void ALogFileGivenByAPlainFileNameIsWritten()
        {
            string fileName = Guid.NewGuid().ToString("N") + ".log";
            SimpleLogger logger = new SimpleLogger();
            try
            {
                logger.initialise(fileName);
                logger.log(1, "started");

                Assert.Contains("started", File.ReadAllText(fileName));
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
