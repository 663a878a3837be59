/*
 * HTTP listener for the robot API. Its constructor picks the authentication scheme, initializes
 * the shared token registry, builds one authorizer and one RobotProcess, registers the seven
 * request handlers, and then announces its port. Consent endpoints use integrated Windows
 * authentication, and every other request uses the scheme configured under AuthenticationProtocol.
 * When the port differs from the configured ListenerPort, it posts the port to the discovery
 * service and throws if that call fails, so construction fails too.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.BrowserInvocation.RobotAPI.Listener.Impl;
using UiPath.BrowserInvocation.RobotAPI.Listener.RequestHandlers;
using UiPath.Robot.Api;

namespace UiPath.BrowserInvocation.RobotAPI.Listener
{
    public class RobotApiListener : HttpListenerBase
    {
        private readonly int _portNumber;
        private readonly string _portDiscoveryServiceEndpoint;
        private readonly HttpClient _httpClient;

        public RobotApiListener(string uri, int port, IRequestDispatcher requestDispatcher, HttpClient httpClient)
            : base(uri, requestDispatcher)
        {
            _portNumber = port;
            _portDiscoveryServiceEndpoint = ConfigurationManager.AppSettings["PortDiscoveryServiceEndpoint"];
            _httpListener.AuthenticationSchemeSelectorDelegate = AuthenticationSchemeForClient;           
            _httpClient = httpClient;
            var scheme = GetAuthScheme(ConfigurationManager.AppSettings["AuthenticationProtocol"]);
            // Init must run before Instance is read. The same registry then goes to the authorizer
            // and to both consent handlers, so they all share one set of tokens.
            TokenRegistry.Init(scheme);
            var tokenRegistry = TokenRegistry.Instance;

            var robotApiRequestAuthorizer = new RobotApiRequestAuthorizer(tokenRegistry, scheme);
            var robotProcess = new RobotProcess(new RobotClient());

            // Register RobotApi request handlers
            AddRequestHandler(new InvokeRobot(robotProcess, robotApiRequestAuthorizer));
            AddRequestHandler(new JobStatus(robotProcess, robotApiRequestAuthorizer));
            AddRequestHandler(new RobotProcesses(robotProcess, robotApiRequestAuthorizer));
            AddRequestHandler(new AssociateConsentToken(tokenRegistry));
            AddRequestHandler(new GetPort(robotApiRequestAuthorizer));
            AddRequestHandler(new StopProcess(robotProcess, robotApiRequestAuthorizer));
            AddRequestHandler(new RejectConsentToken(tokenRegistry));

            // Runs last, after every handler is registered. An exception here propagates out of
            // the constructor to the catch in RobotApiBootstrapper.Start.
            RegisterPort();
        }
        
        private void RegisterPort()
        {
            int.TryParse(ConfigurationManager.AppSettings["ListenerPort"], out var currentPortStored);
            if (currentPortStored != _portNumber)
            {
                var content = new StringContent(JsonConvert.SerializeObject(new PortResponse(_portNumber)));
                // The secret goes in as a default header on the injected HttpClient, so it is also
                // sent with any later request made through that client.
                _httpClient.DefaultRequestHeaders.Add("code", SecretCodeUtility.GetSecretCode());
                // .Result blocks until the post completes; a null response or a non-success status
                // throws.
                var response = _httpClient.PostAsync( $"{_portDiscoveryServiceEndpoint}/RegisterPort/", content).Result;
                if(response?.IsSuccessStatusCode!=true)
                {
                    throw new Exception("Unable to register port");
                }
            }
        }

        private AuthenticationSchemes AuthenticationSchemeForClient(HttpListenerRequest request)
        {
            // Matching is a substring test on the full URI, query included. Those two handlers
            // compare the caller's Windows identity, which integrated authentication supplies.
            return request.Url.AbsoluteUri.Contains("AssociateConsentToken")
                || request.Url.AbsoluteUri.Contains("RejectConsentToken") ?  AuthenticationSchemes.IntegratedWindowsAuthentication
                : GetAuthScheme(ConfigurationManager.AppSettings["AuthenticationProtocol"]).Scheme;
        }
    }
}
