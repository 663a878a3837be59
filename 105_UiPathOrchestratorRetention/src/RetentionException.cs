/*
 * An exception carrying a string Code beside its message; the constructors without a message build
 * one from the code.
 */
using System;

namespace UiPath.Orchestrator.Retention
{
    public class RetentionException : Exception
    {
        /// <summary>
        /// With no code, Code is "unknown" and the message reads "Retention operation failed with
        /// code unknown".
        /// </summary>
        public RetentionException() : this("unknown")
        {
        }

        public RetentionException(string code) : this(code, $"Retention operation failed with code {code}")
        {
        }

        public RetentionException(string code, Exception innerException) : this(code, $"Retention operation failed with code {code}", innerException)
        {
        }

        public RetentionException(string code, string message) : base(message)
        {
            Code = code;
        }

        public RetentionException(string code, string message, Exception innerException) : base(message, innerException)
        {
            Code = code;
        }

        public string Code { get; }
    }
}
