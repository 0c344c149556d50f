namespace DalveRo.Operations
{
    /// <summary>
    /// Work that a progress dialog starts and watches. doWork returns at once; the work runs on a
    /// worker thread and tells the monitor when it is complete, and the caller then reads Result
    /// and Succeeded.
    /// </summary>
    public abstract class ProgressOperation
    {
        public abstract void doWork(IOperationMonitor monitor);

        public object Result { get; protected set; }

        public bool Succeeded { get; protected set; }

        protected IOperationMonitor Monitor { get; set; }
    }
}
