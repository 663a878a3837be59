/*
 * Exception for configuration errors that can carry an optional error code with its message.
 */
using System;

namespace UiPath.Scheduler.Core.Exceptions
{
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message, string errorCode = null) : base(message) => ErrorCode = errorCode;

        public string ErrorCode { get; }
    }
}
