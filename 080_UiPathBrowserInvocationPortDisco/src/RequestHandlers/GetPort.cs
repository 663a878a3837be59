/*
 * Answers port lookups. A request that carries a consentCode query value is resolved through the
 * stored consent tokens, matched against the request's origin. A request without one is resolved
 * by the caller's own username. The JSON body always carries the port, and the status code tells
 * the caller why a lookup failed.
 */
using System.Net;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.PortDiscoveryService.Interfaces;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.PortDiscoveryService.RequestHandlers
{
    public class GetPort : RequestHandlerBase
    {
        private readonly IPortRegistry _portRegistry;
        private readonly IUserIdentity _userIdentity;
        private readonly string _path = "GetPort";
        public GetPort(
            IPortRegistry portRegistry,
            IUserIdentity userIdentity)
        {
            _portRegistry = portRegistry;
            _userIdentity = userIdentity;
        }
        public override void Handle(IHttpListenerContext context)
        {
            var portNumber = 0;
            // The identity source is whatever the configured authentication scheme supplied when
            // the listener was built.
            var username = _userIdentity.Username(context);
            var consentCode = context.Request.QueryString["consentCode"];
            // The domain comes from the request headers, not from the query string, so a token
            // matches only for the requesting origin.
            var domain = UriHelper.GetOrigin(context.Request.Headers);
            // A non-empty consent code takes precedence; the username is not used as a fallback
            // when the code finds nothing.
            portNumber = !string.IsNullOrEmpty(consentCode)
                ? _portRegistry.GetPortWithConsentCode(consentCode, domain)
                : _portRegistry.GetPort(username);
            Log.Trace<GetPort>($"Username present:{!string.IsNullOrEmpty(username)}, domain present : {!string.IsNullOrEmpty(domain)}," +
                      $"Consent code present: {!string.IsNullOrEmpty(consentCode)},  port number found: {portNumber != default(int)}");
            // When the port is 0, the status is 403 if the code and origin match a rejected token,
            // and 401 otherwise. The body is still sent with port 0.
            context.Response.StatusCode = portNumber != default(int) ? (int)HttpStatusCode.OK :
                GetStatusCode(consentCode, domain);

            var content = JsonConvert.SerializeObject(new PortResponse(portNumber));
            AddResponse(content, context);

        }
        public override string Name()
        {
            return _path;
        }
        private int GetStatusCode(string consentCode, string domain)
        {
            var code = _portRegistry.IsRejectedToken(consentCode, domain)
                ? HttpStatusCode.Forbidden
                : HttpStatusCode.Unauthorized;
            return (int)code;
        }
    }
}
