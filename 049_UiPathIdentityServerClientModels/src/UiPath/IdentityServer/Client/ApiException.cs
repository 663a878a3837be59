using System;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// A call that could not be made or that the service refused, with its HTTP status code.
    /// </summary>
    public class ApiException : Exception
    {
        public int ErrorCode { get; }

        public ApiException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
