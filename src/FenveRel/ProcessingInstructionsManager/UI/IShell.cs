/*
 * Contract for running a batch of sources, with completion and exceptions reported through events
 * rather than return values.
 */
using System;
using System.Collections.Generic;

namespace FenveRel.ProcessingInstructionsManager.UI
{
    public interface IShell
    {
        event EventHandler<ExecutionCompletedEventArgs> ExecutionComplete;

        event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        void Execute(List<SourceInfo> sources);
    }
}
