/*
 * Builds an HttpClient that sends a robot authorization header and uses one timeout for both the
 * client and its retry handler.
 */
using System;
using System.Net.Http;
using UiPath.Shared;

namespace UiPath.Core.Activities
{
    public class HttpClientFactory
    {
        private static int _defaultTimeout = 30000;

        public static HttpClient Create(int timeout, string robotKey)
        {
            // Zero or negative timeouts become 30000 ms.
            if (timeout <= 0)
                timeout = _defaultTimeout;
            
            // Requests pass through the logging handler first, then the retry handler, which gets
            // the same timeout.
            return new HttpClient(new HttpLoggingHandler(new RetryHandler(timeout)))
            {
                DefaultRequestHeaders =
                {
                    {"Authorization", "UiRobot " + robotKey}
                },
                Timeout = TimeSpan.FromMilliseconds(timeout)
            };
        }
    }
}
