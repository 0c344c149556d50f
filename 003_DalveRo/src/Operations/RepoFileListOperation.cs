using System;
using System.Collections.Generic;
using DalveRo.UI.Controls;

namespace DalveRo.Operations
{
    public sealed class RepoFileListOperationParams
    {
        public RepoFileListOperationParams(List<RepoFile> repoFiles)
        {
            this.repoFiles = repoFiles;
        }

        public List<RepoFile> repoFiles;
    }

    /// <summary>
    /// Runs a delegate over a list of files asynchronously and reports completion through the
    /// monitor it was given.
    /// </summary>
    public sealed class RepoFileListOperation : ProgressOperation
    {
        public RepoFileListOperation(RepoFileListOperationDelegate op, RepoFileListOperationParams args)
        {
            fOp = op;
            fOpArgs = args;
        }

        public override void doWork(IOperationMonitor monitor)
        {
            if (fOp != null)
            {
                this.Monitor = monitor;
                fOp.BeginInvoke(this.fOpArgs.repoFiles, monitor, new AsyncCallback(finishOperation), null);
            }
        }

        private void finishOperation(IAsyncResult ar)
        {
            Module.log("RepoFileListOperation.finishOperation");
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
            this.Monitor.complete();
        }

        private RepoFileListOperationDelegate fOp;
        private RepoFileListOperationParams fOpArgs;
    }
}
