using System;
using System.Collections.Generic;

namespace FenveRel.ProcessingInstructionsManager.UI
{
    /// <summary>
    /// Event data for the end of a run: the sources processed, with their results set.
    /// </summary>
    public class ExecutionCompletedEventArgs : EventArgs
    {
        public ExecutionCompletedEventArgs(List<SourceInfo> sources)
        {
            Sources = sources;
        }

        public List<SourceInfo> Sources { get; private set; }
    }
}
