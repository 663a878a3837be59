/*
 * Replies to an authorized request with the cached port number and every ServerFeaturesType name;
 * the port is read once when the handler is built.
 */
using System;
using System.Threading.Tasks;
using UiPath.RobotJS.Shared;
using UiPath.RobotJS.Shared.Interfaces;
using UiPath.RobotJS.UserHost.Interfaces;

namespace UiPath.RobotJS.UserHost.RequestHandlers
{
    public sealed class GetPort : IRequestHandler
    {
        private readonly IRequestAuthorizer _requestAuthorizer;
        private readonly int _portNumber;
        public string Name => "GetPort";

        public GetPort(IRequestAuthorizer requestAuthorizer, IPortNumberProvider portNumberProvider)
        {
            _requestAuthorizer = requestAuthorizer;
            // Read once here, so each request reports the same port.
            _portNumber = portNumberProvider.GetPortNumber();
        }

        public async Task Handle(IHttpListenerContext context)
        {

            // On a false result this handler writes no response itself.
            if (await _requestAuthorizer.AuthorizeRequest(context))
            {
                var response = new PortResponse(_portNumber, Enum.GetNames(typeof(ServerFeaturesType)));

                context.Ok(response);
            }
        }
    }

}
