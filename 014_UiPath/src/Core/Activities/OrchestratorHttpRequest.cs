/*
 * Sends an arbitrary HTTP request to an Orchestrator endpoint relative to the client's base URI
 * and returns the response body as a string, with the numeric status code on StatusCode.
 * ExecuteAsync checks the arguments, requiring a non-blank, parseable JSON payload for PATCH, PUT
 * and POST; CallOrchestratorApiAsync builds and sends the request and records the status in a
 * field, which EndExecute copies to the output once the base class returns a response.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Core.Activities.Orchestrator;
using UiPath.Core.Activities.Properties;
using UiPath.Core.Activities.Utilities;
using UiPath.Orchestrator.Client;
using UiPath.OrchestratorClient.Utilities;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    public class OrchestratorHttpRequest : BaseOrchestratorClientActivity<string>
    {
        /// <summary>
        /// These are the only methods whose payload is validated and attached as the request body;
        /// for any other method JSONPayload is ignored.
        /// </summary>
        private static OrchestratorAPIHttpMethods[] _methodsWithPayload = {
            OrchestratorAPIHttpMethods.PATCH,
            OrchestratorAPIHttpMethods.PUT,
            OrchestratorAPIHttpMethods.POST
        };

        /// <summary>
        /// Written by CallOrchestratorApiAsync after the response arrives and read back in
        /// EndExecute, carrying the status across the async boundary.
        /// </summary>
        private int _resultStatusCode;

        [Category("Input")]
        public OrchestratorAPIHttpMethods Method { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> RelativeEndpoint { get; set; }

        [Category("Input")]
        public InArgument<string> JSONPayload { get; set; }

        [Category("Output")]
        public OutArgument<int> StatusCode { get; set; }

        protected override string EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var response = base.EndExecute(context, result);
            if (response != null)
                StatusCode.Set(context, _resultStatusCode);
            return response;
        }

        protected override async Task<string> ExecuteAsync(OrchestratorActivitiesClient orchestratorClient,
            AsyncCodeActivityContext context, CancellationToken ct)
        {
            var method = Method;
            var relativeEndpoint = RelativeEndpoint.GetIfNotNullOrEmpty(context) ?? throw new ArgumentValueNotSetException(nameof(RelativeEndpoint));
            var jsonPayload = JSONPayload.Get(context);
            if (_methodsWithPayload.Contains(Method))
            {
                if (string.IsNullOrWhiteSpace(jsonPayload))
                {
                    throw new ArgumentException(Resources.MissingJSONPayload, nameof(JSONPayload));
                }
                try
                {
                    // Parsing only validates the text; the original string, not the parsed token,
                    // is what gets sent.
                    JToken.Parse(jsonPayload);
                }
                catch (Exception)
                {
                    throw new ArgumentException(Resources.InvalidJSON, nameof(JSONPayload));
                }
            }

            return await CallOrchestratorApiAsync(orchestratorClient, method, relativeEndpoint, jsonPayload, ct);
        }

        internal async Task<string> CallOrchestratorApiAsync(UiPathWebApi orchestratorClient,
            OrchestratorAPIHttpMethods method, string relativeEndpoint, string jsonPayload, CancellationToken ct)
        {
            var methodToUse = method.ToString().ToUpper();
            // Base URI and endpoint are joined as plain strings, so no slash is added or removed
            // between them.
            var url = $"{orchestratorClient.BaseUri}{relativeEndpoint}";
            var request = new HttpRequestMessage(new HttpMethod(methodToUse), new Uri(url));

            if (!string.IsNullOrWhiteSpace(jsonPayload) && _methodsWithPayload.Contains(method))
            {
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                request.Content = content;
            }

            // A non-success status does not throw here; the body is read and returned either way,
            // and the caller sees the code through StatusCode.
            var httpResponse = await orchestratorClient.HttpClient.SendAsync(request, ct);
            _resultStatusCode = (int) httpResponse.StatusCode;

            return await httpResponse.Content.ReadAsStringAsync();
        }
    }
}
