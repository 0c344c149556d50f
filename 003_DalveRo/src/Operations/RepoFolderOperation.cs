/*
 * Runs a folder-level task as a progress operation. The delegate and the folder it works on are
 * stored at construction. doWork starts the delegate on a worker thread with BeginInvoke. When the
 * delegate ends, finishOperation runs, collects the outcome with EndInvoke and reports it through
 * the monitor that doWork saved.
 */
using System;
using DalveRo.UI.Controls;
namespace DalveRo.Operations
{
    public sealed class RepoFolderOperationParams
    {
        public RepoFolderOperationParams(RepoFolder repoFolder)
        {
            this.repoFolder = repoFolder;
        }

        public RepoFolder repoFolder;
    }
    public sealed class RepoFolderOperation : ProgressOperation
    {
        public RepoFolderOperation(RepoFolderOperationDelegate op, RepoFolderOperationParams args)
        {
            fOp = op;
            fOpArgs = args;
        }

        public override void doWork(IOperationMonitor monitor)
        {
            // Without a delegate, doWork returns and never uses the monitor.
            if (fOp != null)
            {
                this.Monitor = monitor;
                fOp.BeginInvoke(this.fOpArgs.repoFolder, monitor, new AsyncCallback(finishOperation), null);
            }
        }

        private void finishOperation(IAsyncResult ar)
        {
            Module.log(new object[] { "RepoFolderOperationDelegate.finishOperation" });

            // Success is set first and is cleared only if EndInvoke rethrows the delegate's
            // exception.
            this.Succeeded = true;
            try
            {
                fOp.EndInvoke(ar);
            }
            catch (Exception e)
            {
                // An exception from the delegate fails the operation and is shown as its error.
                this.Succeeded = false;
                this.Monitor.setErrors(new string[] { e.Message });
            }
            // Completion is signalled on the success path and on the failure path.
            this.Monitor.complete();
        }

        private RepoFolderOperationDelegate fOp;
        private RepoFolderOperationParams fOpArgs;
    }
}
