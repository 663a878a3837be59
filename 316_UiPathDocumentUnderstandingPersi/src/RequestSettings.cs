using System;
using System.Collections.Generic;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// What HttpRequestContextHandler applies to each request of a client: its authentication, its
    /// timeout and the headers sent with every request.
    /// </summary>
    internal class RequestSettings
    {
        public RequestSettings(IRequestAuthentication authentication, TimeSpan requestTimeout,
            IDictionary<string, string> headers)
        {
            Authentication = authentication;
            RequestTimeout = requestTimeout;
            Headers = headers;
        }

        public IRequestAuthentication Authentication { get; }

        public TimeSpan RequestTimeout { get; }

        public IDictionary<string, string> Headers { get; }
    }
}
