/*
 * Sends a tenant migration result to a callback URL given by the caller by handing it to the base
 * client's PostAsync; the constructor only passes its dependencies to the base.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Platform.HttpClients;

public class GwsClient : BaseTypedClient<GwsClient>, IGwsClient
{
    public GwsClient(HttpClient httpClient, ILogger<GwsClient> logger, IOperationContextAccessor operationContextAccessor) : base(httpClient, logger, operationContextAccessor)
    {
    }

    public async Task ExecuteCallbackAsync(string callbackUrl, TenantMigrationResponse callbackPayload)
    {
        // The post is awaited with no retry or catch here, so any exception from the base
        // PostAsync reaches the caller.
        await PostAsync(callbackUrl, callbackPayload);
    }

    /// <summary>
    /// Holds the class name as a string.
    /// </summary>
    public static readonly string Name = nameof(GwsClient);
}
