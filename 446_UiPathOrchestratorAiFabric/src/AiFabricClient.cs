/*
 * Exposes ML skill operations either through a mock or through an MLSkills client over the
 * AiFabric HTTP client, chosen once by config.UseMockAiFabricClient at construction. The injection
 * constructor builds the HTTP client and chains to the second constructor, which makes the choice.
 * Dispose releases the skills client first and then the HTTP client.
 */
using System;
using System.Net.Http;
using Abp.Dependency;
using Castle.Core.Logging;
using UiPath.Orchestrator.AiFabric.Configuration;
using UiPath.Orchestrator.AiFabric.Mock;
using UiPath.Orchestrator.AiFabric.Services;

namespace UiPath.Orchestrator.AiFabric
{
    public sealed class AiFabricClient : IAiFabricClient, ISingletonDependency, IDisposable
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger _logger;

        public AiFabricClient(AiFabricConfig config, IAiFabricService aiFabricService, ILogger logger) :
            this(config, new AiFabricHttpClient(config, aiFabricService, logger)) 
        {
            _logger = logger;
        }

        public AiFabricClient(AiFabricConfig config, AiFabricHttpClient httpClient)
        {
            // In mock mode no HTTP client is kept, so _httpClient stays null and Dispose skips it
            // through the null-conditional call.
            if (config.UseMockAiFabricClient)
            {
                MLSkillsAPIs = new MockMLSkills();
                return;
            }
            
            _httpClient = httpClient;

            MLSkillsAPIs = new MLSkills(_httpClient, true) { BaseUri = config.MLSkillUrl };
        }

        public IMLSkills MLSkillsAPIs { get; }

        public void Dispose()
        {
            try
            {
                MLSkillsAPIs.Dispose();
                _httpClient?.Dispose();
            }
            catch(Exception ex)
            {
                _logger.Error("Encountered exception when disposing AiFabricClient", ex);
            }
        }
    }
}
