using System;
using System.IO;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Names the file that an event is about, such as the project file being opened.
    /// </summary>
    public class FileInfoArgs : EventArgs
    {
        public FileInfoArgs(FileInfo file)
        {
            File = file;
        }

        public FileInfo File { get; }
    }
}
