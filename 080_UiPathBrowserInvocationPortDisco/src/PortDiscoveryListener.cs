/*
 * HTTP listener that wires the four port-registry request handlers onto the shared PortRegistry
 * instance and chooses an authentication scheme for each incoming request. The registration and
 * token endpoints always require integrated Windows authentication. Every other path uses the
 * scheme named by the "AuthenticationProtocol" setting, and that scheme also supplies the identity
 * used by GetPort.
 */
using System;
using System.Configuration;
using System.Net;
using UiPath.BrowserInvocation.PortDiscoveryService.Impl;
using UiPath.BrowserInvocation.PortDiscoveryService.RequestHandlers;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;

namespace UiPath.BrowserInvocation.PortDiscoveryService
{
    public class PortDiscoveryListener : HttpListenerBase
    {
        public PortDiscoveryListener(string uri, IRequestDispatcher resourceDispatcher) : base(uri, resourceDispatcher)
        {
            var authScheme = GetAuthScheme(ConfigurationManager.AppSettings["AuthenticationProtocol"]);
            var userIdentity = authScheme.GetIdentity();
            var portRegistry = PortRegistry.Instance;
            // The selector runs once per request, so each request can get its own scheme.
            _httpListener.AuthenticationSchemeSelectorDelegate = AuthenticationSchemeForClient;
            AddRequestHandler(new AssociateConsentToken(portRegistry));
            AddRequestHandler(new GetPort(portRegistry, userIdentity));
            AddRequestHandler(new RegisterPort(portRegistry));
            AddRequestHandler(new RejectConsentToken(portRegistry));
        }
        private AuthenticationSchemes AuthenticationSchemeForClient(HttpListenerRequest request)
        {
            // This is a substring test on the whole absolute URI, so a match anywhere counts, the
            // query string included.
            if (request.Url.AbsoluteUri.Contains("RegisterPort") ||
                request.Url.AbsoluteUri.Contains("AssociateConsentToken") ||
                request.Url.AbsoluteUri.Contains("RejectConsentToken"))
            {
                return AuthenticationSchemes.IntegratedWindowsAuthentication;
            }
            // The setting is read again on each request rather than taken from the constructor.
            var authScheme = GetAuthScheme(ConfigurationManager.AppSettings["AuthenticationProtocol"]);
            return authScheme.Scheme;
        }
    }
}
