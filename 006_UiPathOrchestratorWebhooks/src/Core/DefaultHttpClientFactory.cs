/*
 * Builds two long-lived HttpClient instances up front. One validates server certificates normally.
 * The other has a handler whose callback accepts every certificate. Each webhook gets one of them
 * based on its AllowInsecureSsl flag. Both clients share the same redirect, cookie, protocol,
 * user-agent and timeout settings from the webhooks configuration.
 */
using System;
using Castle.Core.Logging;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace UiPath.Orchestrator.Webhooks.Core;

internal sealed class DefaultHttpClientFactory : IHttpClientFactory, IDisposable
{
    private readonly ILogger _logger;
    private readonly HttpClient _defaultInstance;
    private readonly HttpClient _acceptsBadCertsInstance;
    /// <summary>
    /// Shared by both CreateHttpClient calls. Once setting SslProtocols throws
    /// PlatformNotSupportedException, the second client skips the attempt instead of failing and
    /// logging again.
    /// </summary>
    private bool _supportsHttpHandlerSslProtocols = true;

    public DefaultHttpClientFactory(UiPathWebhooksConfig webhooksConfig, ILogger logger)
    {
        // Must be assigned before either client is built, because CreateHttpClient logs through it
        // when the platform rejects SslProtocols.
        _logger = logger;
        _defaultInstance = CreateHttpClient(webhooksConfig, acceptBadCerts: false);
        _acceptsBadCertsInstance = CreateHttpClient(webhooksConfig, acceptBadCerts: true);
    }

    public HttpClient GetHttpClient(IWebhook webhook)
    {
        return webhook.AllowInsecureSsl ? _acceptsBadCertsInstance : _defaultInstance;
    }

    public void Dispose()
    {
        try
        {
            // Errors from cancelling are swallowed so the finally block still disposes both
            // clients. If the first cancel throws, the second cancel is skipped, but both clients
            // are still disposed.
            _defaultInstance.CancelPendingRequests();
            _acceptsBadCertsInstance.CancelPendingRequests();
        }
        catch { /* no opt */ }
        finally
        {
            _defaultInstance.Dispose();
            _acceptsBadCertsInstance.Dispose();
        }
    }

    private HttpClient CreateHttpClient(UiPathWebhooksConfig config, bool acceptBadCerts)
    {
        // Each client is reused for every webhook routed to it, so cookies are turned off to keep
        // one endpoint's cookies from reaching another. Redirects are followed at most twice.
        var handler = new HttpClientHandler
        {
            AllowAutoRedirect = true,
            MaxAutomaticRedirections = 2,
            UseCookies = false,
        };

        if (acceptBadCerts)
        {
            handler.ServerCertificateCustomValidationCallback = (
                (HttpRequestMessage req, X509Certificate2 cert, X509Chain chain, SslPolicyErrors errors) => true
            );
        }

        if (_supportsHttpHandlerSslProtocols)
        {
            try
            {
                //  None, to always use OS defaults
                handler.SslProtocols = SslProtocols.None;
            }
            catch (PlatformNotSupportedException pnse)
            {
                _logger.Info("Platform does not support setting SSL protocols on HTTP client handler", pnse);
                _supportsHttpHandlerSslProtocols = false;
            }
        }

        // With disposeHandler true, Dispose on the client also releases this handler.
        // ExpectContinue false sends request bodies without waiting for a 100-Continue reply.
        var client = new HttpClient(handler, disposeHandler: true)
        {
            DefaultRequestHeaders = { ExpectContinue = false },
        };

        client.DefaultRequestHeaders.UserAgent.ParseAdd(config.HttpClientUserAgent);
        client.Timeout = config.RequestLimits.RequestTimeout;
        return client;
    }
}
