using System.Collections.Generic;
using Castle.Core.Logging;
using UiPath.Orchestrator.AiFabric.Configuration;
using UiPath.Orchestrator.AiFabric.Services;
using UiPath.Services.ClientAuthenticationModule;

namespace UiPath.Orchestrator.AiFabric
{
    public partial class AiFabricHttpClient
    {
        /// <summary>
        /// The platform client serves the public cloud calls by verb; a plain client sends the
        /// private cloud calls.
        /// </summary>
        private AiFabricHttpClient(UiPathHttpClient uiPathHttpClient, AiFabricConfig config, IAiFabricService service, ILogger logger)
        {
            _uiPathHttpClient = uiPathHttpClient;
            _config = config;
            _service = service;
            _logger = logger;
            _httpClient = new System.Net.Http.HttpClient();
            _httpMethods = new Dictionary<string, HttpMethod>
            {
                ["GET"] = uiPathHttpClient.GetAsync,
                ["POST"] = uiPathHttpClient.PostAsync,
                ["PUT"] = uiPathHttpClient.PutAsync,
                ["DELETE"] = uiPathHttpClient.DeleteAsync,
            };
        }
    }
}
