/*
 * Builds a Nancy HTTP module whose routes are supplied by satellites. On construction it asks the
 * gateway service for the active satellites, and each one registers its routes back through the
 * AddGetRoute and AddPostRoute methods. Each registration adds the endpoint as given and, by
 * default, a "/simple"-prefixed twin that calls the same handler with its bool flag set to true.
 * Every handler runs inside GatewayResponseUtilities.FromInspectionResult, which receives the
 * module's Response formatter, a deferred call to the handler and the simple flag.
 */
using System;
using Nancy;
using Nancy.Extensions;
using UiPath.Shared;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Services;
using UiPath.Studio.Plugin.AutomationGateway.Utilities;

namespace UiPath.Studio.Plugin.AutomationGateway.Gateway
{
    public sealed class AutomationGatewayModule : NancyModule, IRouteRegistration
    {
        public AutomationGatewayModule(IAutomationGatewayService automationService)
        {
            // Registration happens in the constructor, so every route exists as soon as the module
            // instance is built.
            RegisterSatelliteRoutes(automationService);
        }

        /// <summary>
        /// The generic overloads below repeat this logic and differ only in the handler's result
        /// type. The handler's bool is false on the endpoint as given and true on its simple twin.
        /// </summary>
        public void AddGetRoute(string endpoint, Func<dynamic, bool, InspectionResult> handler, bool alsoAddSimpleMode = true)
        {
            Get(endpoint, parameters => ResponseFromFunc(handler, parameters, false));
            if (alsoAddSimpleMode)
            {
                Get(ToSimpleMode(endpoint), parameters => ResponseFromFunc(handler, parameters, true));
            }
        }

        public void AddGetRoute<T>(string endpoint, Func<dynamic, bool, InspectionResult<T>> handler, bool alsoAddSimpleMode = true)
        {
            Get(endpoint, parameters => ResponseFromFunc(handler, parameters, false));
            if (alsoAddSimpleMode)
            {
                Get(ToSimpleMode(endpoint), parameters => ResponseFromFunc(handler, parameters, true));
            }
        }

        public void AddPostRoute(string endpoint, Func<dynamic, string, bool, InspectionResult> handler, bool alsoAddSimpleMode = true)
        {
            Post(endpoint, parameters =>
            {
                // The body is read inside the route lambda, so it comes from the request being
                // handled rather than from anything available at registration time.
                var rawBody = Context.Request.Body.AsString();
                return ResponseFromFunc(handler, parameters, rawBody, false);
            });
            if (alsoAddSimpleMode)
            {
                Post(ToSimpleMode(endpoint), parameters =>
                {
                    var rawBody = Context.Request.Body.AsString();
                    return ResponseFromFunc(handler, parameters, rawBody, true);
                });
            }
        }

        public void AddPostRoute<T>(string endpoint, Func<dynamic, string, bool, InspectionResult<T>> handler, bool alsoAddSimpleMode = true)
        {
            Post(endpoint, parameters =>
            {
                var rawBody = Context.Request.Body.AsString();
                return ResponseFromFunc(handler, parameters, rawBody, false);
            });
            if (alsoAddSimpleMode)
            {
                Post(ToSimpleMode(endpoint), parameters =>
                {
                    var rawBody = Context.Request.Body.AsString();
                    return ResponseFromFunc(handler, parameters, rawBody, true);
                });
            }
        }

        private void RegisterSatelliteRoutes(IAutomationGatewayService automationService)
        {
            // A satellite that throws is traced and skipped. Routes it added before failing stay
            // registered, and the loop goes on to the next satellite.
            foreach (var activeSatellite in automationService.GetActiveSatellites())
            {
                try
                {
                    activeSatellite.RegisterRoutes(this);
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }
        }

        private Response ResponseFromFunc(Func<dynamic, bool, InspectionResult> func, dynamic parameters, bool simpleResult)
        {
            // The handler is passed as a lambda so that FromInspectionResult decides when, and
            // inside what handling, it runs.
            return GatewayResponseUtilities.FromInspectionResult(Response, () => func(parameters, simpleResult), simpleResult);
        }

        private Response ResponseFromFunc<T>(Func<dynamic, bool, InspectionResult<T>> func, dynamic parameters, bool simpleResult)
        {
            return GatewayResponseUtilities.FromInspectionResult<T>(Response, () => func(parameters, simpleResult), simpleResult);
        }

        private Response ResponseFromFunc(Func<dynamic, string, bool, InspectionResult> func, dynamic parameters, string rawBody, bool simpleResult)
        {
            return GatewayResponseUtilities.FromInspectionResult(Response, () => func(parameters, rawBody, simpleResult), simpleResult);
        }

        private Response ResponseFromFunc<T>(Func<dynamic, string, bool, InspectionResult<T>> func, dynamic parameters, string rawBody, bool simpleResult)
        {
            return GatewayResponseUtilities.FromInspectionResult<T>(Response, () => func(parameters, rawBody, simpleResult), simpleResult);
        }

        private string ToSimpleMode(string endpoint)
        {
            // For example, "/tree" becomes "/simple/tree", while "/simple/tree" is returned
            // unchanged. This is a plain prefix test, so "/simplex" is also left as is.
            if (!endpoint.StartsWith("/simple"))
            {
                return "/simple" + endpoint;
            }
            return endpoint;
        }
    }
}
