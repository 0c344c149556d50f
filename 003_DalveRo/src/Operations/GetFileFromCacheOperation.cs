/*
 * Runs a caller-supplied fetch delegate asynchronously through BeginInvoke and reports its outcome
 * through the operation's Result, Succeeded and monitor. doWork stores the monitor before starting
 * the call, because finishOperation reads it when the call ends to record errors and signal
 * completion.
 */
using System;

namespace DalveRo.Operations
{
    public sealed class GetFileFromCacheOperation : ProgressOperation
    {
        private GetFileFromCacheOperationDelegate fOp;
        private GetFileFromCacheOperationParams fOpArgs;
        public GetFileFromCacheOperation(GetFileFromCacheOperationDelegate op, GetFileFromCacheOperationParams args)
        {
            this.fOp = op;
            this.fOpArgs = args;
        }

        public override void doWork(IOperationMonitor monitor)
        {
            // With a null delegate nothing starts, and the monitor is never completed.
            if (fOp != null)
            {
                this.Monitor = monitor;
                this.fOp.BeginInvoke(fOpArgs.Id, fOpArgs.OpenForEdit
                    , fOpArgs.GetLatest, monitor
                    , new AsyncCallback(finishOperation), null);
            }
        }

        private void finishOperation(System.IAsyncResult ar)
        {
            // Runs on a thread-pool thread.
            Module.log("GetFileFromCacheOperation.finishOperation");
            // Succeeded starts as true and is cleared only when EndInvoke rethrows the delegate's
            // exception.
            this.Succeeded = true;
            try
            {
                this.Result = fOp.EndInvoke(ar);
            }
            catch (Exception e)
            {
                // An exception from the delegate fails the operation and is shown as its error.
                this.Succeeded = false;
                this.Monitor.setErrors(new string[] { e.Message });
            }
            // complete is reached on both the success path and the failure path.
            this.Monitor.complete();
        }
    }
}
