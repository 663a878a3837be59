/*
 * Resends a request while a time budget in milliseconds lasts, waiting two seconds after each HTTP
 * 408 response or network-type failure. Any other response is returned at once. Any other
 * exception ends the loop: cancellation rethrows, and non-network errors surface as their
 * innermost exception. Network failures are recognized by searching the exception's inner chain
 * for a WebException or SocketException whose status is listed in the static tables.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared
{
    public class RetryHandler : DelegatingHandler
    {
        /// <summary>
        /// Socket error codes that count as transient network failures and allow a retry.
        /// </summary>
        static SocketError[] s_networkSocketsErrors = new SocketError[] {
                SocketError.ConnectionReset,
                SocketError.HostDown,
                SocketError.HostNotFound,
                SocketError.HostUnreachable,
                SocketError.NetworkDown,
                SocketError.NetworkReset,
                SocketError.NetworkUnreachable,
                SocketError.TimedOut
            };

        static WebExceptionStatus[] s_networkWebErrors = new WebExceptionStatus[] {
                WebExceptionStatus.ConnectFailure,
                WebExceptionStatus.SendFailure,
                WebExceptionStatus.Timeout,
                WebExceptionStatus.NameResolutionFailure,
                WebExceptionStatus.ReceiveFailure
            };

        /// <summary>
        /// Retry budget in milliseconds, counted from the first attempt. It includes the time spent
        /// sending as well as the two-second waits.
        /// </summary>
        private int _timeout;

        public RetryHandler(int timeout) : base(new HttpClientHandler { UseDefaultCredentials = true })
        {
            _timeout = timeout;
        }

        public RetryHandler(DelegatingHandler baseHandler, int timeout) : base(baseHandler)
        {
            _timeout = timeout;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;
            string lastExceptionMessage = string.Empty;
            var startTime = DateTime.Now;
            // The do-while always makes at least one attempt, even with a budget of zero. For
            // example, with 5000: attempts run near 0 s, 2 s and 4 s. After the third failure the
            // wait ends near 6 s, which exceeds 5000 ms, so the loop stops.
            do
            {
                try
                {
                    response = await base.SendAsync(request, cancellationToken);

                    if (response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                    {
                        // The delay does not take the cancellation token, so cancelling during
                        // this wait takes effect at the next send.
                        await Task.Delay(2000);
                    }

                    else
                    {
                        return response;
                    }
                }

                catch (TaskCanceledException)
                {
                    // If an earlier attempt failed with a network error, that message is raised
                    // instead of the bare cancellation.
                    if (!string.IsNullOrEmpty(lastExceptionMessage))
                        throw new Exception(lastExceptionMessage);
                    else
                        throw;
                }

                catch (Exception httpException)
                {
                    // Stores the failure's message for later throws and rethrows the innermost
                    // exception rather than its wrapper.
                    if (!IsNetworkFailure(httpException, out lastExceptionMessage))
                        throw httpException.GetBaseException();
                    else
                        await Task.Delay(2000);
                }
            }

            while ((DateTime.Now - startTime).TotalMilliseconds < _timeout);

            // The message is empty if every attempt got a 408 response and no network failure was
            // recorded.
            throw new Exception(lastExceptionMessage);
        }

        /// <summary>
        /// The WebException search runs first. The message is filled in whenever either exception
        /// type is found, even when its status is not listed.
        /// </summary>
        static bool IsNetworkFailure(Exception httpException, out string exceptionMessage)
        {
            exceptionMessage = string.Empty;

            var webException = GetWebException(httpException);

            if (webException != null)
            {
                exceptionMessage = webException.Message;
                return s_networkWebErrors.Contains(webException.Status);
            }

            var socketException = GetSocketException(httpException);

            if (socketException != null)
            {
                exceptionMessage = socketException.Message;
                return s_networkSocketsErrors.Contains(socketException.SocketErrorCode);
            }

            return false;
        }

        /// <summary>
        /// Walks InnerException links and stops at a WebException, so a SocketException nested
        /// under one is not returned.
        /// </summary>
        static SocketException GetSocketException(Exception httpException)
        {
            if (httpException == null || httpException is WebException)
                return null;

            if (httpException is SocketException)
                return httpException as SocketException;

            return GetSocketException(httpException.InnerException);
        }

        /// <summary>
        /// Does the same as GetSocketException with the roles swapped: a SocketException stops the
        /// search.
        /// </summary>
        static WebException GetWebException(Exception httpException)
        {
            if (httpException == null || httpException is SocketException)
                return null;

            if (httpException is WebException)
                return httpException as WebException;

            if (httpException.InnerException is WebException)
                return httpException.InnerException as WebException;

            return GetWebException(httpException.InnerException);
        }
    }
}
