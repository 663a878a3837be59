/*
 * Posts a job's state to an account-specific pipelines endpoint and turns any non-OK reply into an
 * exception. SendJobStatusAsync puts the account into the configured address template and
 * serializes the state as JSON. It sends the request through the named client from the factory
 * extension, then hands the response to CheckStatusCode. Any failure on the way is logged and
 * rethrown.
 */
using Castle.Core.Logging;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.AutomationOps.Common;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.AutomationOps.Pipelines;

using Abp.Dependency;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System.Text;

public class AutomationOpsPipelinesClient : IPipelinesClient, ISingletonDependency
{
    private const string AccountPlaceholder = "{ACCOUNT-PLACEHOLDER}";
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly AutomationOpsPipelinesConfiguration _config;
    private readonly ILogger _logger;

    public AutomationOpsPipelinesClient(
        IHttpClientFactory httpClientFactory,
        IOptions<AutomationOpsPipelinesConfiguration> config,
        ILogger logger)
    {
        _httpClientFactory = httpClientFactory;
        _config = config.Value;
        _logger = logger;
    }

    public async Task SendJobStatusAsync(string accountId, Guid jobKey, JobState jobState, CancellationToken ctx = default)
    {
        // Replace substitutes every occurrence of the placeholder; a template without it is used
        // unchanged for all accounts.
        var baseUrl = _config.AutomationOpsPipelinesAddressTemplate.Replace(AccountPlaceholder, accountId);
        var url = $"{baseUrl}/api/PipelineExecutions/{jobKey}/state";

        var request = new AutomationOpsPipelinesRequest() { JobState = jobState };

        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")
        };

        try
        {
            var response = await _httpClientFactory.GetAutomationOpsPipelinesHttpClient().SendAsync(httpRequest, ctx);

            // Only 200 counts as success, so 201 or 204 replies also end in
            // AutomationOpsClientException.
            CheckStatusCode(response);
        }
        catch(Exception ex)
        {
            _logger.Error("Error while trying to send pipelines status.", ex);
            // A bare throw keeps the original stack trace, so callers still see cancellations and
            // client exceptions unchanged after logging.
            throw;
        }
    }

    private static void CheckStatusCode(HttpResponseMessage response)
    {
        if (response.StatusCode != HttpStatusCode.OK)
            throw new AutomationOpsClientException(response.StatusCode, "Unsuccessful request to Automation Ops Pipelines");
    }
}

public class AutomationOpsPipelinesRequest
{
    /// <summary>
    /// Pins the wire name to "jobState" whatever the serializer's casing settings.
    /// </summary>
    [JsonProperty(PropertyName = "jobState")]
    public JobState JobState { get; set; }
}
