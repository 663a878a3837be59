using System;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// A provider's check-in failed because the repository holds newer versions of the project's
    /// items than the working folder.
    /// </summary>
    public class ProjectOutOfDateException : Exception
    {
        public ProjectOutOfDateException()
        {
        }

        public ProjectOutOfDateException(string message) : base(message)
        {
        }

        public ProjectOutOfDateException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
