using System;
using System.Collections.Generic;

namespace UiPath.Studio.App.FileSystem
{
    /// <summary>
    /// The files of a new view of the project's folder, and those added and removed since the last one.
    /// </summary>
    public class FilesChangedEventArgs : EventArgs
    {
        public IReadOnlyCollection<string> AllFiles { get; set; }

        public IReadOnlyCollection<string> NewFiles { get; set; }

        public IReadOnlyCollection<string> DeletedFiles { get; set; }
    }
}
