/*
 * Input and result record for one source: callers set the connection string and folder path, and
 * the manager's methods fill the internally settable results.
 */
using System.Collections.Generic;

namespace FenveRel.ProcessingInstructionsManager
{
    public class SourceInfo
    {
        public string ConnectionString { get; set; }

        public string ProcessingInstructionsPath { get; set; }

        public bool Processed { get; internal set; }

        public List<System.Exception> ProcessingErrors { get; internal set; }

        public bool ContainsProcessingInstructions { get; internal set; }
    }
}
