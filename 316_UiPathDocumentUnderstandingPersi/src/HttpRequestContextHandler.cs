/*
 * Applies per-call settings, held in an ambient AsyncLocal slot, to every request passing through
 * this handler. It replaces configured headers, sets a robot-key Authorization header, bounds the
 * send with a timeout, and routes bearer-authenticated sends through BearerToken.SendAsync. A
 * caller must set RequestSettings on the same async flow before sending; OrchestratorClient does
 * this around each call. A cancellation that did not come from the caller's token is rethrown as a
 * TimeoutException.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentUnderstanding.Persistence.Properties;

namespace UiPath.DocumentUnderstanding.Persistence
{
    internal class HttpRequestContextHandler : DelegatingHandler
    {
        public HttpRequestContextHandler(DelegatingHandler baseHandler)
            : base(baseHandler)
        {
        }

        /// <summary>
        /// Concurrent flows each see their own value. A null value means no extra headers, no
        /// authentication and the 30-second default timeout.
        /// </summary>
        public static RequestSettings RequestSettings
        {
            get => _robotRequestSettings.Value;
            set => _robotRequestSettings.Value = value;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            CancellationTokenSource cts = null;

            try
            {
                // Set global request headers
                if (RequestSettings?.Headers != null)
                {
                    // An existing header with the same name is removed first, so the configured
                    // value replaces it rather than being appended to it.
                    foreach (var header in RequestSettings?.Headers)
                    {
                        if (request.Headers.Contains(header.Key))
                            request.Headers.Remove(header.Key);
                        request.Headers.Add(header.Key, header.Value);
                    }
                }

                // Add robot API key header if any
                if (RequestSettings?.Authentication is RobotKeyAuthentication robotAuth &&
                    !string.IsNullOrWhiteSpace(robotAuth.RobotKey))
                {
                    // Removing first means the robot key replaces any Authorization value already
                    // on the request instead of adding a second one.
                    if (request.Headers.Contains("Authorization"))
                        request.Headers.Remove("Authorization");
                    request.Headers.Add("Authorization", $"UiRobot {robotAuth.RobotKey}");
                }

                // The source is null when the timeout is infinite, and then the caller's token is
                // used unchanged.
                cts = GetHttpTimeoutCancellationTokenSource(cancellationToken);
                var sendCt = cts?.Token ?? cancellationToken;

                // Wrap base call if bearer token is being used
                if (RequestSettings?.Authentication is BearerTokenAuthentication bearerAuth)
                {
                    // The lambda captures sendCt, so every base send made through
                    // BearerToken.SendAsync shares the same timeout-linked token.
                    return await BearerToken.SendAsync(req => base.SendAsync(req, sendCt), request,
                        bearerAuth.TokenFactory);
                }

                // Send without considering the bearer token
                return await base.SendAsync(request, sendCt);
            }
            catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                // An OperationCanceledException was thrown but the cancellationToken wasn't cancelled
                // We convert this to a timeout
                throw new
                    System.TimeoutException(
                        string.Format(UiPath_DocumentUnderstanding_Persistence.HttpTimeoutError, request.RequestUri),
                        ex);
            }
            finally
            {
                // Disposal happens only after the awaited send finishes, because the token must
                // stay live for the whole send.
                cts?.Dispose();
            }
        }

        /// <summary>
        /// Example: a null RequestTimeout gives 30 seconds, and InfiniteTimeSpan gives null. The
        /// source is linked to the caller's token so that caller cancellation still applies; a
        /// default token has nothing to link, so a plain source is created instead.
        /// </summary>
        private CancellationTokenSource GetHttpTimeoutCancellationTokenSource(CancellationToken cancellationToken)
        {
            var timeout = RequestSettings?.RequestTimeout ?? _defaultTimeout;

            // No timeout requested
            if (timeout == Timeout.InfiniteTimeSpan)
                return null;

            var cts = cancellationToken != default
                ? CancellationTokenSource.CreateLinkedTokenSource(cancellationToken)
                : new CancellationTokenSource();
            cts.CancelAfter(timeout);
            return cts;
        }

        #region private fields

        /// <summary>
        /// This is a single static slot shared by every handler instance; AsyncLocal keeps the
        /// stored value separate per async flow.
        /// </summary>
        private static readonly
            AsyncLocal<RequestSettings> _robotRequestSettings
                = new();

        // HttpClient timeout default value
        private static readonly System.TimeSpan _defaultTimeout = System.TimeSpan.FromSeconds(30);

        #endregion
    }
}
