using System;
using Microsoft.Rest;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Turns a named call's response into the exception to throw, or null when there is none.
    /// </summary>
    public delegate Exception ExceptionFactory(string methodName, HttpOperationResponse response);
}
