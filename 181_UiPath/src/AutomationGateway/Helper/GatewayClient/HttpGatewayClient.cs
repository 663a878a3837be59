/*
 * Sends requests to the automation gateway over HTTP and deserializes the JSON replies with
 * Newtonsoft.Json. The raw call is the single transport path. Full mode parses a result wrapper
 * that also carries a duration. Simple mode first adds the "/simple" prefix and parses the payload
 * directly. Helpers build concrete endpoints from route templates.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Contracts.Implementation;
using ContractConstants = UiPath.Studio.Plugin.AutomationGateway.Contracts.Constants;

namespace UiPath.AutomationGateway.Helper.GatewayClient
{
    public class HttpGatewayClient : IGatewayClient
    {
        private readonly string _url;

        public HttpGatewayClient(string url)
        {
            _url = url;
        }

        public async Task<string> GetRawResultAsync(string relativeEndpoint, string requestBody)
        {
            // Each call creates its own HttpClient based on the stored URL, and the relative
            // endpoint is resolved against that base.
            var httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(_url);

            HttpResponseMessage response;

            // A non-null body, even an empty string, selects POST. Null selects GET.
            if (requestBody != null)
                response = await httpClient.PostAsync(relativeEndpoint, new StringContent(requestBody));
            else
                response = await httpClient.GetAsync(relativeEndpoint);

            // The body is read as text whatever the response's status code.
            return await response.Content.ReadAsStringAsync();
        }


        public async Task<IInspectionResult<T>> GetFullResultAsync<T>(string relativeEndpoint, string requestBody = null)
        {
            var content = await GetRawResultAsync(relativeEndpoint, requestBody);
            // No "/simple" prefix is added here, and the JSON is read as a SimpleInspectionResult
            // wrapper holding Result and Duration.
            return JsonConvert.DeserializeObject<SimpleInspectionResult<T>>(content);
        }


        public async Task<T> GetSimpleResultAsync<T>(string relativeEndpoint, string requestBody = null)
        {
            // The prefix is added before sending, so callers pass the plain route path.
            relativeEndpoint = ToSimpleMode(relativeEndpoint);

            var content = await GetRawResultAsync(relativeEndpoint, requestBody);
            return JsonConvert.DeserializeObject<T>(content);
        }


        /// <summary>
        /// Parameters are applied in order, and each replaces every "/{name?}" and "/{name}"
        /// occurrence. For example, "/inspect/workflow/{id?}" with ("id","42") becomes
        /// "/inspect/workflow/42", and with a null value it becomes "/inspect/workflow".
        /// </summary>
        public string FillInEndpointParams(string endpoint, params IEnumerable<(string name, string value)> parameterValuePairs)
        {
            foreach (var (name, value) in parameterValuePairs)
            {
                if (value != null)
                {
                    endpoint = endpoint.Replace("/{" + name + "?}", "/" + value);
                    endpoint = endpoint.Replace("/{" + name + "}", "/" + value);
                }
                else
                {
                    endpoint = endpoint.Replace("/{" + name + "?}", string.Empty);
                    endpoint = endpoint.Replace("/{" + name + "}", string.Empty);
                }
            }

            return endpoint;
        }


        public string ToSimpleMode(string endpoint)
        {
            // Idempotent: "/simple/shell/x" is kept as it is, while "/shell/x" becomes
            // "/simple/shell/x".
            if (endpoint.StartsWith(ContractConstants.SimpleModeEndpointPrefix))
                return endpoint;

            return ContractConstants.SimpleModeEndpointPrefix + endpoint;
        }
    }
}
