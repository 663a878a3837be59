/*
 * Counts Bug work items in an Azure DevOps project for defect KPIs and returns a browser link to a
 * saved query of critical open bugs. GetDefectKPIsAsync loads the connection and stops with status
 * None unless its defect type is Bug. Otherwise it builds an API client with the decrypted token
 * and runs five WIQL counts and the saved-query lookup concurrently. Each count is the length of
 * the returned work-item array. HttpClientApiException from the client is rethrown as
 * ConnectorDefectKPIException.
 */
using System;
using System.Text.Json;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using UiPath.TestManagementHub.AzureDevOps.Api;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Exceptions;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl;

public class AzureDevOpsDefectKPIService : IDefectKPIService
{
    private readonly IAzureDevOpsConnectionService _connectionService;
    private readonly IAzureDevOpsConfigurationService _configurationService;
    private readonly IAzureDevOpsApiClientFactory _clientFactory;

    /// <summary>
    /// The same name is used both to look up and to create the saved query, so a query created on
    /// an earlier call is found again rather than duplicated.
    /// </summary>
    public const string defectQueryName = "Test Manager Critical Defects View";

    public static readonly string getAllDefectsQuery = "Select [System.Id],  [System.WorkItemType], [System.Title], [System.State], [System.AreaPath], [System.IterationPath], [System.Tags] From WorkItems Where [System.WorkItemType] = 'Bug'";

    /// <summary>
    /// Each query extends the previous one with an extra AND clause, so this yields the base Bug
    /// query plus "AND [System.State] &lt;&gt; 'Closed'"; any state other than Closed counts as
    /// open.
    /// </summary>
    public static readonly string getAllOpenDefectsQuery = $"{getAllDefectsQuery} AND [{"System.State"}] <> '{"Closed"}'";
    public static readonly string getAllClosedDefectsQuery = $"{getAllDefectsQuery} AND [{"System.State"}] = '{"Closed"}'";

    /// <summary>
    /// Critical and moderate split the open bugs by severity: critical is exactly "1 - Critical",
    /// moderate is every open bug whose severity differs from it.
    /// </summary>
    public static readonly string getAllCriticalOpenDefectsQuery = $"{getAllOpenDefectsQuery} AND [{"Microsoft.VSTS.Common.Severity"}] = '{"1 - Critical"}'";
    public static readonly string getAllModerateOpenDefectsQuery = $"{getAllOpenDefectsQuery} AND [{"Microsoft.VSTS.Common.Severity"}] <> '{"1 - Critical"}'";

    public AzureDevOpsDefectKPIService(IAzureDevOpsConnectionService connectionService, IAzureDevOpsConfigurationService configurationService, IAzureDevOpsApiClientFactory clientFactory)
    {
        _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
        _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
    }

    public string ConnectorType => "AzureDevOps";

    public async Task<KPIConnectorDefectsDto> GetDefectKPIsAsync(Guid connectionId)
    {
        var connection = await GetBugDefectConnectionAsync(connectionId);
        var defectKPIStatus = GetDefectKPIServiceStatus(connection);
        var defectKPIs = new KPIConnectorDefectsDto()
        {
            Status = defectKPIStatus
        };
        // When the connection is missing or not a Bug connection, no client is built and every
        // count stays at its default.
        if (defectKPIs.Status != ConnectorKPIStatus.Success) return defectKPIs;
        var client = await GetClientForConnectionAsync(connection);

        // The tasks are started without awaiting, so all six requests run at once; WhenAll waits
        // for all of them and rethrows if any fails, after which the awaits below only read
        // finished results.
        var totalDefects = GetAllDefectsAsync(client);
        var criticalDefects = GetCriticalOpenDefectsAsync(client);
        var moderateDefects = GetModerateOpenDefectsAsync(client);
        var openDefects = GetOpenDefectsAsync(client);
        var closedDefects = GetClosedDefectsAsync(client);
        var criticalDefectsLink = GetCriticalDefectsLinkAsync(client);
        await Task.WhenAll(totalDefects, criticalDefects, moderateDefects, openDefects, closedDefects, criticalDefectsLink);
        defectKPIs.TotalDefects = await totalDefects;
        defectKPIs.CriticalDefects = await criticalDefects;
        defectKPIs.ModerateDefects = await moderateDefects;
        defectKPIs.OpenDefects = await openDefects;
        defectKPIs.ClosedDefects = await closedDefects;
        defectKPIs.CriticalDefectsLink = await criticalDefectsLink;
        return defectKPIs;
    }

    private async Task<int> GetAllDefectsAsync(IAzureDevOpsApiClient client)
    {
        return await ExecuteQueryAsync(client, getAllDefectsQuery);
    }

    private async Task<int> GetCriticalOpenDefectsAsync(IAzureDevOpsApiClient client)
    {
        return await ExecuteQueryAsync(client, getAllCriticalOpenDefectsQuery);
    }

    private async Task<int> GetModerateOpenDefectsAsync(IAzureDevOpsApiClient client)
    {
        return await ExecuteQueryAsync(client, getAllModerateOpenDefectsQuery);
    }

    private async Task<int> GetClosedDefectsAsync(IAzureDevOpsApiClient client)
    {
        return await ExecuteQueryAsync(client, getAllClosedDefectsQuery);
    }

    private async Task<int> GetOpenDefectsAsync(IAzureDevOpsApiClient client)
    {
        return await ExecuteQueryAsync(client, getAllOpenDefectsQuery);
    }

    private async Task<string> GetCriticalDefectsLinkAsync(IAzureDevOpsApiClient client)
    {
        var query = await GetOrCreateCriticalDefectsQuery(client);
        // Falls back to an empty string when no saved query could be found or created.
        return query?.Links?.Html?.Href.ToString() ?? string.Empty;
    }

    private async Task<QueryHierarchyItemDto> GetOrCreateCriticalDefectsQuery(IAzureDevOpsApiClient client)
    {
        // A null client yields no query, which the caller turns into an empty link.
        if (client == null) return null;

        QueryHierarchyItemResultDto queryResult;
        QueryHierarchyItemResultDto rootQueriesResult;
        QueryHierarchyItemDto rootQuery;
        try
        {
            queryResult = await client.GetQueryAsync(defectQueryName);

            // When several saved queries share the name, the first one returned is used.
            if (queryResult?.Value is { Length: > 0 })
            {
                return queryResult.Value[0];
            }

            rootQueriesResult = await client.GetRootQueriesAsync();

            // Picks the first root item flagged as a folder; a null IsFolder counts as false.
            rootQuery = rootQueriesResult?.Value?.FirstOrDefault(rootQuery => rootQuery.IsFolder.GetValueOrDefault());

            // Without any root folder there is nowhere to create the query, so no link is
            // produced.
            if (rootQuery == null) return null;

            // The new query holds the critical open defects WIQL, so the link shows the same set
            // that CriticalDefects counts.
            return await client.CreateQueryAsync(rootQuery.Id, defectQueryName, getAllCriticalOpenDefectsQuery);
        }
        catch (HttpClientApiException e)
        {
            throw new ConnectorDefectKPIException(e.Message, e);
        }

    }

    private ConnectorKPIStatus GetDefectKPIServiceStatus(AzureDevOpsConnectionDto azureDevOpsConnection)
    {
        // Success only means a Bug connection was found; it does not check that the server can be
        // reached.
        return azureDevOpsConnection == null ? ConnectorKPIStatus.None : ConnectorKPIStatus.Success;
    }

    private async Task<int> ExecuteQueryAsync(IAzureDevOpsApiClient client, string query)
    {
        if (client == null) return 0;
        try
        {
            var result = await client.QueryWorkItemsAsync(query);
            // The KPI is the number of work items returned, and a missing result or array counts
            // as 0.
            return result?.WorkItems?.Length ?? 0;
        }
        catch (HttpClientApiException e)
        {
            throw new ConnectorDefectKPIException(e.Message, e);
        }
    }

    private async Task<IAzureDevOpsApiClient> GetClientForConnectionAsync(AzureDevOpsConnectionDto azureDevOpsConnection)
    {
        var url = azureDevOpsConnection.ServerUrl;
        // The stored personal access token is encrypted and must be decrypted before the client
        // can use it.
        var pat = await _configurationService.DecryptPatAsync(azureDevOpsConnection.PersonalAccessToken);
        var project = azureDevOpsConnection.ProjectName;
        return _clientFactory.CreateAzureDevOpsApiClient(url, project, pat);
    }

    private async Task<AzureDevOpsConnectionDto> GetBugDefectConnectionAsync(Guid connectionId)
    {
        var azureDevOpsConnection = await _connectionService.GetByIdAsync(connectionId);
        // The defect type is compared without regard to case, so "bug" or "BUG" match; any other
        // type returns null and leads to status None.
        return "Bug".Equals(azureDevOpsConnection.DefectType, StringComparison.InvariantCultureIgnoreCase) ? azureDevOpsConnection : null;
    }
}
