using System;

namespace DalveRo.Operations
{
    /// <summary>
    /// Id of the document to check in, check out or undo the checkout of.
    /// </summary>
    public sealed class VersionOpOperationParams
    {
        public string ResourceId;

        public VersionOpOperationParams(string resourceId)
        {
            this.ResourceId = resourceId;
        }
    }

    /// <summary>
    /// Runs a check-in, check-out or undo-checkout delegate asynchronously and reports completion
    /// through the monitor it was given.
    /// </summary>
    public sealed class VersionOpOperation : ProgressOperation
    {
        private VersionOpOperationDelegate fOp;
        private VersionOpOperationParams fOpArgs;

        public VersionOpOperation(VersionOpOperationDelegate op, VersionOpOperationParams args)
        {
            this.fOp = op;
            this.fOpArgs = args;
        }

        public override void doWork(IOperationMonitor monitor)
        {
            if (fOp != null)
            {
                this.Monitor = monitor;
                this.fOp.BeginInvoke(fOpArgs.ResourceId, monitor, new AsyncCallback(finishOperation), null);
            }
        }

        private void finishOperation(IAsyncResult ar)
        {
            Module.log("VersionOpOperation.finishOperation");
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
    }
}
