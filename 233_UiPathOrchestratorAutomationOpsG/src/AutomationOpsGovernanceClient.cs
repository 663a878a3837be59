/*
 * Asks the Automation Ops governance service whether governance is enabled for an account and
 * product. IsEnabledAsync builds the status address from the configured template and sends a GET
 * through the named client. CheckStatusCodeAsync throws AutomationOpsClientException on a non-200
 * or non-JSON reply, and otherwise the isGovernanceEnabled flag is read from the body. Those
 * client exceptions are logged and return false; any other exception is logged and rethrown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Abp.Dependency;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Orchestrator.AutomationOps.Common;
using UiPath.Orchestrator.Core.Interfaces;

namespace UiPath.Orchestrator.AutomationOps.Governance;

public class AutomationOpsGovernanceClient : IGovernanceClient, ISingletonDependency
{
    private const string AccountPlaceholder = "{ACCOUNT-PLACEHOLDER}";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly AutomationOpsGovernanceConfiguration _config;
    private readonly ILogger _logger;

    public AutomationOpsGovernanceClient(
        IHttpClientFactory httpClientFactory,
        IOptions<AutomationOpsGovernanceConfiguration> config,
        ILogger logger)
    {
        _httpClientFactory = httpClientFactory;
        _config = config.Value;
        _logger = logger;
    }

    public async Task<bool> IsEnabledAsync(string accountId, string productName, CancellationToken ctx = default)
    {
        // With template "gov/{ACCOUNT-PLACEHOLDER}", account "a1" and product "p1", the address
        // becomes "gov/a1/api/product/p1/status".
        var address = _config
                          .AutomationOpsGovernanceAddressTemplate.Replace(AccountPlaceholder, accountId)
                      + $"/api/product/{productName}/status";

        using var request = new HttpRequestMessage(HttpMethod.Get, address);

        try
        {
            var response = await _httpClientFactory
                                 .GetAutomationOpsGovHttpClient()
                                 .SendAsync(request, ctx);

            await CheckStatusCodeAsync(response);

            var responseString = await response.Content.ReadAsStringAsync(ctx);

            var result = JsonConvert.DeserializeObject<AutomationOpsGovernanceResponse>(responseString);

            return result.IsGovernanceEnabled;
        }
        catch (AutomationOpsClientException)
        {
            _logger.Error($"Failed to get governance for account={accountId} and product={productName}");
            return false;
        }
        catch (Exception exc)
        {
            _logger.Error("Error while trying to get governance status.", exc);
            throw;
        }
    }

    private async Task CheckStatusCodeAsync(HttpResponseMessage response)
    {
        // Any status other than 200, including other success codes such as 204, counts as failure.
        if (response.StatusCode != HttpStatusCode.OK)
        {
            throw new AutomationOpsClientException(response.StatusCode, "Unsuccessful request to Automation Ops Governance");
        }

        // A missing Content-Type header passes; only a present, non-JSON media type is rejected.
        if (response.Content?.Headers.ContentType != null && !response.Content.Headers.ContentType.MediaType.Equals("application/json", StringComparison.InvariantCulture))
        {
            var responseString = await response.Content.ReadAsStringAsync();
            // At most 512 characters go into the message: a 2000-character HTML page is cut to
            // 512, a 40-character body is kept whole.
            var err = $"Unexpected content in response from Automation Ops Governance: {responseString?[..Math.Min(512, responseString.Length)]}";
            _logger.Error(err);
            throw new AutomationOpsClientException(err);
        }
    }
}
