/*
 * Lets an authenticated user register the port they listen on. It reads a JSON body holding the
 * port, checks the user name and the "code" header, and then records the port in the registry.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.PortDiscoveryService.Interfaces;
using UiPath.BrowserInvocation.Shared.Impl;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.PortDiscoveryService.RequestHandlers
{
    public class RegisterPort : RequestHandlerBase
    {
        private readonly IPortRegistry _portRegistry;
        private readonly string _path = "RegisterPort";
        public RegisterPort(IPortRegistry portRegistry)
        {
            _portRegistry = portRegistry;
        }
        public override void Handle(IHttpListenerContext context)
        {
            var input = string.Empty;
            using (var sr = new StreamReader(context.Request.InputStream))
                input = sr.ReadToEnd();

            // An empty or "null" body deserializes to null, which gives port 0 below and a 400
            // response.
            var portResponse = JsonConvert.DeserializeObject<PortResponse>(input);
            string username = context?.User?.Identity?.Name;
            string secretCode = context?.Request.Headers["code"];
            // Port 0 doubles as the "missing" value, so registering port 0 is always refused.
            var port = Convert.ToInt32(portResponse?.Port ?? 0);
            if (port == default(int) || string.IsNullOrEmpty(username) || !SecretCodeUtility.IsValidSecretCode(secretCode))
            {
                context.Response.StatusCode = 400;
                return;
            }
            // Success writes no response body.
            _portRegistry.RegisterPort(username, port);
        }
        public override string Name()
        {
            return _path;
        }
    }
}
