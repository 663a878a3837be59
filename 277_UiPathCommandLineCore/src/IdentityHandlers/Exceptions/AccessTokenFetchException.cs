/*
 * Raised with a message when an access token cannot be obtained.
 */
using System;

namespace UiPath.CommandLine.Core.IdentityHandlers.Exceptions
{
    public class AccessTokenFetchException : Exception
    {
        public AccessTokenFetchException(string message) : base(message) { }
    }
}
