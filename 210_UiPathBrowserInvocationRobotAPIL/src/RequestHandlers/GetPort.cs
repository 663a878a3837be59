/*
 * Returns the configured ListenerPort as a JSON PortResponse to callers that pass the request
 * authorizer. Unlike the other handlers, it derives from RequestHandlerBase and writes the
 * serialized PortResponse directly, without the ResponseResult wrapper. When authorization fails,
 * this handler writes nothing.
 */
using System;
using System.Configuration;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers {
    public class GetPort : RequestHandlerBase
    {
        private readonly IRobotApiRequestAuthorizer _requestAuthorizer;
        private readonly string _uri = "GetPort";
       
        public GetPort( IRobotApiRequestAuthorizer requestAuthorizer ) 
        {
            _requestAuthorizer = requestAuthorizer;
        }

        public override void Handle(IHttpListenerContext context)
        {
            if (_requestAuthorizer.AuthorizeRequest(context))
            {
                // Convert.ToInt32 gives 0 for a missing (null) setting and throws FormatException
                // for non-numeric text.
                var portNumber = Convert.ToInt32(ConfigurationManager.AppSettings["ListenerPort"]);

                context.Response.StatusCode = 200;
                AddResponse(JsonConvert.SerializeObject(new PortResponse(portNumber)), context);

            }
        }

        public override string Name()
        {
            return _uri;
        }

    }
}
