/*
 * Event data that carries one text message, set either through the constructor or afterward.
 */
using System;

namespace FenveRel.ProcessingInstructionsManager
{
    public class InfoEventArgs : EventArgs
    {
        public InfoEventArgs() : base() { }

        public InfoEventArgs(string info)
        {
            Info = info;
        }

        public string Info { get; set; }
    }
}
