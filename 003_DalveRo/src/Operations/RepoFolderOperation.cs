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
    /// <summary>
    /// Runs a folder delegate asynchronously and reports completion through the monitor it was
    /// given.
    /// </summary>
    public sealed class RepoFolderOperation : ProgressOperation
    {
        public RepoFolderOperation(RepoFolderOperationDelegate op, RepoFolderOperationParams args)
        {
            fOp = op;
            fOpArgs = args;
        }

        public override void doWork(IOperationMonitor monitor)
        {
            if (fOp != null)
            {
                this.Monitor = monitor;
                // Monitor is set before BeginInvoke because finishOperation reads it on the
                // callback thread.
                fOp.BeginInvoke(this.fOpArgs.repoFolder, monitor, new AsyncCallback(finishOperation), null);
            }
        }

        private void finishOperation(IAsyncResult ar)
        {
            Module.log(new object[] { "RepoFolderOperationDelegate.finishOperation" });

            // Succeeded is set before EndInvoke, so it is true even when EndInvoke rethrows an
            // exception from the delegate.
            this.Succeeded = true;
            fOp.EndInvoke(ar);
            this.Monitor.complete();
        }

        private RepoFolderOperationDelegate fOp;
        private RepoFolderOperationParams fOpArgs;
    }
}
