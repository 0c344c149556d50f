using System;
using System.Diagnostics;

namespace DalveRo
{
    /// <summary>
    /// Logs its message when created and the time elapsed since when disposed, so a using block
    /// around a call logs how long the call took.
    /// </summary>
    public sealed class TimerLogger : IDisposable
    {
        private string fMessage;
        private Stopwatch fStopwatch;

        public TimerLogger(string message)
        {
            fMessage = message;
            Module.log(message);
            fStopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            fStopwatch.Stop();
            Module.log(fMessage + " -- " + fStopwatch.ElapsedMilliseconds + " ms");
        }
    }
}
