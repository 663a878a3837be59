/*
 * Sealed exception signalling that a check-in has no changes to include, with the three standard
 * exception constructors.
 */
using System;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public sealed class NoChangesException : Exception
    {
        public NoChangesException()
        {
        }

        public NoChangesException(string message) : base(message)
        {
        }

        public NoChangesException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
