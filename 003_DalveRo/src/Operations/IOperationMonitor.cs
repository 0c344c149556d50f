namespace DalveRo.Operations
{
    /// <summary>
    /// Receives the progress of a ProgressOperation from its worker thread: status lines, the
    /// errors met, and the end of the work.
    /// </summary>
    public interface IOperationMonitor
    {
        void setStatus(string status);
        void setErrors(string[] errors);
        void complete();
    }
}
