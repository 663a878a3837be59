using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>A file that an event is about (such as a document that is being opened), by its path.</summary>
    public class FileEventArgs : EventArgs
    {
        public FileEventArgs(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
