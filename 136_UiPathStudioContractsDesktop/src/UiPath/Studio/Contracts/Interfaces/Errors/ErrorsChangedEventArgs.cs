using System;
using System.Collections.Generic;

namespace UiPath.Studio.Contracts.Interfaces.Errors
{
    /// <summary>The errors that a file has now (all of them, not the change).</summary>
    public class ErrorsChangedEventArgs : EventArgs
    {
        public ErrorsChangedEventArgs(string filePath, IEnumerable<ErrorSource> errors)
        {
            FilePath = filePath;
            Errors = errors ?? Array.Empty<ErrorSource>();
        }

        public string FilePath { get; }

        public IEnumerable<ErrorSource> Errors { get; }
    }
}
