/*
 * Answers a port lookup request from the caller's domain, consent code and token. When no consent
 * code is sent, it first tries the port registered for the token's user name. If that gives 0, the
 * consent code must pass the authorization check before the port is looked up by domain and
 * consent code. A nonzero port is returned with every ServerFeaturesType name, and the trace
 * always hides the consent code.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.RobotJS.ServiceHost.Interfaces;
using UiPath.RobotJS.Shared;
using UiPath.RobotJS.Shared.Interfaces;

namespace UiPath.RobotJS.ServiceHost.RequestHandlers
{
    public sealed class GetPort : IRequestHandler
    {
        private readonly IPortRegistry _portRegistry;
        private readonly IRobotJsSettings _settings;
        public string Name => "GetPort";

        public GetPort(IPortRegistry portRegistry, IRobotJsSettings settings)
        {
            _portRegistry = portRegistry;
            _settings = settings;
        }

        public async Task Handle(IHttpListenerContext context)
        {
            var domain = context.GetDomain();
            var consentCode = context.GetConsentCode();
            var token = context.GetUiPathToken();
            var userName = ConsentTokenHelpers.ExtractUserName(token);
            var portNumber = 0;

            if (string.IsNullOrEmpty(consentCode))
            {
                portNumber = _portRegistry.GetPort(userName);
            }

            // Because && short-circuits, authorization runs only when no port was found yet. The
            // cast requires the registry to also implement IDomainConsentCheck.
            if (portNumber == 0
                && await Helpers.IsAuthorizedByConsentCode(context, _settings, (IDomainConsentCheck)_portRegistry, domain, consentCode))
            {
                portNumber = _portRegistry.GetPortWithConsentCode(new DomainConsent(domain, consentCode));
            }

            // With port 0, this method writes no response.
            if(portNumber != 0)
            {
                context.Ok(new PortResponse(portNumber, Enum.GetNames(typeof(ServerFeaturesType))));
            }

            Trace.TraceInformation($"{Name} request retrieved port number {portNumber} for userName {userName}, domain {domain} and consent code {(string.IsNullOrEmpty(consentCode) ? "<none>" : "<redacted>")}.");
        }
    }
}
