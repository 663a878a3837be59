/*
 * Fetches a named asset for the robot by POSTing a JSON body with the asset name and the context's
 * robot key to the asset endpoint, and hands back the raw HTTP response for the caller to check
 * and parse.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Core.Activities;
using UiPath.Shared.Orchestrator;

namespace UiPath.Orchestrator.Api
{
    internal class GetAssetWithBody : IGetAssetStrategy
    {
        private const string _assetEndPoint = "/odata/Assets/UiPath.Server.Configuration.OData.GetRobotAssetByNameForRobotKey";
        private const string _jsonMediaType = "application/json";
        /// <summary>
        /// 30 * 1000 = 30000, passed to HttpClientFactory.Create when the caller gives no timeout.
        /// </summary>
        private const int _defaultTimeout = 30 * 1000;

        private readonly OrchestratorRequestContext _orchestratorRequestContext;

        public GetAssetWithBody(OrchestratorRequestContext orchestratorRequestContext)
        {
            _orchestratorRequestContext = orchestratorRequestContext;
        }

        public async Task<HttpResponseMessage> Retrieve(string assetName, CancellationToken ct, int timeout = _defaultTimeout)
        {
            // A token that is already cancelled throws here, before any client is built or request
            // sent.
            ct.ThrowIfCancellationRequested();

            using (var httpClient = HttpClientFactory.Create(timeout, _orchestratorRequestContext))
            {
                httpClient.DefaultRequestHeaders.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse(_jsonMediaType));
                // Builds the body {"assetName": ..., "robotKey": ...}.
                dynamic queryString = new JObject();
                queryString.assetName = assetName;
                queryString.robotKey = _orchestratorRequestContext.RobotKey;
                var content = new StringContent(queryString.ToString(), Encoding.UTF8, _jsonMediaType);
                // The URL is plain string concatenation. The response status is not checked here.
                return await httpClient.PostAsync(_orchestratorRequestContext.OrchestratorUri + _assetEndPoint, content, ct);
            }
        }
    }
}
