using System;

namespace DalveRo.Operations
{
    /// <summary>
    /// Runs a delegate over the whole connector cache (check in all, undo all checkouts)
    /// asynchronously and reports completion through the monitor it was given.
    /// </summary>
    public sealed class ConnectorCacheOperation : ProgressOperation
    {
        private ConnectorCacheOperationDelegate fOp;

        public ConnectorCacheOperation(ConnectorCacheOperationDelegate op)
        {
            this.fOp = op;
        }

        public override void doWork(IOperationMonitor monitor)
        {
            if (fOp != null)
            {
                this.Monitor = monitor;
                this.fOp.BeginInvoke(monitor, new AsyncCallback(finishOperation), null);
            }
        }

        private void finishOperation(IAsyncResult ar)
        {
            Module.log("ConnectorCacheOperation.finishOperation");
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
