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
            fOp.EndInvoke(ar);
            this.Monitor.complete();
        }
    }
}
