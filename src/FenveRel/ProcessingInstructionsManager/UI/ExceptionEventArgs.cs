using System;

namespace FenveRel.ProcessingInstructionsManager.UI
{
    /// <summary>
    /// Event data carrying a failure raised during a run.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
