/*
 * Command error that carries a LogDetails flag, which is false unless the caller sets it.
 */
using System;

namespace UiPath.CommandLine.Core.Exceptions
{
    public class CommandException : Exception
    {
        public bool LogDetails { get; }
        public CommandException(string message, Exception innerException = null, bool logDetails = false) : base(message, innerException)
        {
            LogDetails = logDetails;
        }
    }
}
