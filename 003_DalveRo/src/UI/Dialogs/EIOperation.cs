/*
 * EIOperation runs an import delegate on a worker thread as a progress operation. When the
 * delegate finishes, its return value becomes the operation's Result and the saved monitor is
 * completed. EILogText sends progress lines to a monitor's status and appends them to a log file.
 * That file is created at construction, either at a given path or in the temp folder.
 */
using System;
using DalveRo.Operations;
namespace DalveRo.UI.Dialogs
{
    class EIOperation : ProgressOperation
    {
        public EIOperation(EIStartImportDelegate op)
        {
            fOp = op;
        }

        public override void doWork(IOperationMonitor monitor)
        {
            if (fOp != null)
            {
                this.Monitor = monitor;
                fOp.BeginInvoke(monitor,
                    new AsyncCallback(finishOperation), null);
            }
        }

        private void finishOperation(IAsyncResult ar)
        {
            Module.log(new object[] { "EIOperation.finishOperation" });

            this.Succeeded = true;
            try
            {
                // Result is assigned only when EndInvoke returns without an exception.
                this.Result = fOp.EndInvoke(ar);
            }
            catch (Exception e)
            {
                // An exception from the delegate fails the operation and is shown as its error.
                this.Succeeded = false;
                this.Monitor.setErrors(new string[] { e.Message });
            }
            Monitor.complete();
            // The monitor is dropped once it is completed, so this operation keeps no reference to
            // it.
            Monitor = null;
        }

        private EIStartImportDelegate fOp;
    }

    internal sealed class EILogText
    {
        /// <summary>
        /// The ref parameter is only read. The stored monitor is what logText writes status text
        /// to.
        /// </summary>
        public void setProgressMonitor(ref IOperationMonitor monitor)
        {
            fMonitor = monitor;
        }

        public EILogText(string logPath)
        {
            initLogFile(logPath);
        }

        /// <summary>
        /// With an empty path, initLogFile builds a random file name in the temp folder.
        /// </summary>
        public EILogText()
        {
            initLogFile("");
        }

        /// <summary>
        /// The status shows text plus trimText. If trimText has 45 or more characters, only its
        /// first 10 and last 35 are kept, joined by "...". A 60-character trimText therefore shows
        /// as 48 characters. trimText must not be null when the status is shown.
        /// </summary>
        public void logText(string text, string trimText, bool bShowInProgress)
        {
            if (bShowInProgress &&  fMonitor != null)
            {
                if (trimText.Length < 45)
                {
                    fMonitor.setStatus(text + trimText);
                }
                else
                {
                    fMonitor.setStatus(text + trimText.Substring(0, 10) + "..." + trimText.Substring(trimText.Length - 35));
                }
            }

            // An empty path means the log file could not be created, so lines go only to the
            // status.
            if (fLogPath.Length == 0)
            {
                return;
            }

            // The file is opened, appended to and closed on each call, so every line is written to
            // disk right away.
            System.IO.StreamWriter logfile = System.IO.File.AppendText(fLogPath);
            if (logfile != null)
            {
                logfile.WriteLine(text + trimText);
                logfile.Close();
            }
        }
        public string getLogPath()
        {
            return fLogPath;
        }

        /// <summary>
        /// The path is cleared first, so a failed creation leaves file logging turned off. For a
        /// generated name, the random file name's extension is replaced with ".txt". CreateText
        /// truncates any existing file at the path.
        /// </summary>
        private void initLogFile(string logPath)
        {
            fLogPath  = "";

            try
            {
                if (logPath.Length == 0)
                {
                    logPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CRCL_log_" + System.IO.Path.GetRandomFileName());
                    logPath = logPath.Replace(System.IO.Path.GetExtension(logPath), ".txt");
                }

                System.IO.StreamWriter logfile = System.IO.File.CreateText(logPath);
                if (logfile != null)
                {
                    logfile.Close();
                }
                fLogPath = logPath;
            }
            catch (Exception exc)
            {
                System.Console.WriteLine("Failed to create log file: " + logPath);
                System.Console.WriteLine(exc.Message);
            }
        }


        private string fLogPath;
        private IOperationMonitor fMonitor;
    }


}
