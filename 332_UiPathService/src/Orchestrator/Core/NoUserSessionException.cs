using System;

namespace UiPath.Service.Orchestrator.Core
{
    /// <summary>
    /// No session of the job's user can be had for the job.
    /// </summary>
    public class NoUserSessionException : Exception
    {
        public NoUserSessionException(string message) : base(message)
        { }

        public NoUserSessionException(string message, Exception innerException) : base(message, innerException)
        { }
    }
}
