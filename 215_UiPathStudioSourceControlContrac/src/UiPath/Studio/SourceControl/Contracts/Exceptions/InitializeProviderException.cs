/*
 * Exception for provider initialization failures. Its only constructor requires a message and an
 * inner exception.
 */
using System;

namespace UiPath.Studio.SourceControl.Contracts.Exceptions
{
    public class InitializeProviderException : Exception
    {
        public InitializeProviderException(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
