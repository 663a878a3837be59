/*
 * Sends a browser consent decision, made of a code and a web origin, to a local robot listener
 * over HTTP GET and returns whether the listener answered with a success status. Associate and
 * RejectCode each build a query path and attach a secret in a "code" request header. They then
 * pick a target: the port discovery endpoint from app settings when the robot is installed as a
 * service, otherwise the ListenerPort setting. Callers must use the two-argument constructor,
 * because the parameterless one leaves the client and process utility null.
 */
using System;
using System.Configuration;
using System.Net.Http;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.BrowserInvocation.Shared.Utilities.Interface;

namespace UiPath.BrowserInvocation.ProtocolHandler
{
    public class RegisterConsentCode
    {
        private readonly HttpClient _httpClient;
        private readonly IServiceProcessUtility _serviceProcessUtility;

        private readonly string portDiscoveryServiceEndpoint;
        private readonly string robotInvocationServiceEndpoint;

        public RegisterConsentCode()
        {
            portDiscoveryServiceEndpoint = ConfigurationManager.AppSettings["PortDiscoveryServiceEndpoint"];
            robotInvocationServiceEndpoint = "http://127.0.0.1";
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so both endpoints are set before the
        /// injected client and utility are stored.
        /// </summary>
        public RegisterConsentCode(HttpClient httpClient, IServiceProcessUtility serviceProcessUtility) : this()
        {
            _httpClient = httpClient;
            _serviceProcessUtility = serviceProcessUtility;
        }

        public bool Associate(int consentCode, string domain)
        {
            var result = false;

            try
            {
                var path = "AssociateConsentToken?" + $"{"consentCode"}={consentCode}&" + "domain=" + Uri.EscapeDataString(domain ?? string.Empty) + "&";
                var portResult = string.Empty;

                _httpClient.DefaultRequestHeaders.Add("code", SecretCodeUtility.GetSecretCode());

                if (_serviceProcessUtility.IsRobotJsInstalledAsService())
                {
                    var robotJSService = portDiscoveryServiceEndpoint + "/" + path;
                    // In service mode, the discovery endpoint is called with the same path, and
                    // its whole response body is used as the port; .Result blocks until the
                    // response arrives.
                    portResult = _httpClient.GetStringAsync(robotJSService).Result;
                }
                else
                {
                    portResult = ConfigurationManager.AppSettings["ListenerPort"];
                }

                // Any exception, including a non-success status from GetStringAsync, is logged and
                // leaves the result false.
                result = SendToken(path, portResult);
            }
            catch (Exception ex)
            {
                Log.Error<RegisterConsentCode>(ex, "");
            }

            return result;
        }

        public bool RejectCode(int consentCode, string domain)
        {
            var result = false;

            try
            {
                var path = $"RejectConsentToken?{"consentCode"}={consentCode}&{"domain"}={Uri.EscapeDataString(domain ?? string.Empty)}&";

                _httpClient.DefaultRequestHeaders.Add("code", SecretCodeUtility.GetSecretCode());

                // Unlike Associate, service mode takes the discovery endpoint's own status as the
                // result and does not call SendToken.
                if (_serviceProcessUtility.IsRobotJsInstalledAsService())
                {
                    var robotJSService = portDiscoveryServiceEndpoint + "/" + path;
                    var portResult = _httpClient.GetAsync(robotJSService).Result;
                    result = portResult.IsSuccessStatusCode;
                }
                else
                {
                    var port = ConfigurationManager.AppSettings["ListenerPort"];
                    result = SendToken(path, port);
                }
            }
            catch (Exception ex)
            {
                Log.Error<RegisterConsentCode>(ex, "");
            }

            return result;
        }

        private bool SendToken(string path, string robotServicePort)
        {
            var url = $"{this.robotInvocationServiceEndpoint}:{robotServicePort}/{path}";
            var response = _httpClient.GetAsync(url).Result;
            return response.IsSuccessStatusCode;
        }
    }
}
