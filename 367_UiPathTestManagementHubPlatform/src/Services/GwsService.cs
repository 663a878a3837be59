/*
 * Reports a tenant migration result to GWS by sending the payload to a caller-supplied callback
 * URL through the service-to-service Gws client. It logs the call first and wraps it in the shared
 * retry helper.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Platform.Services;

public class GwsService : IGwsService
{
    private readonly IGwsClient _gwsClient;
    private readonly ILogger<GwsService> _logger;

    public GwsService(IGwsClient gwsClient, ILogger<GwsService> logger)
    {
        _gwsClient = gwsClient;
        _logger = logger;
    }

    public async Task UpdateTenantMigrationStatusOnGwsAsync(string callbackUrl, TenantMigrationResponse callbackPayload)
    {
        _logger.LogInformation("Executing callback to GWS: CallbackUrl {callbackUrl}, callbackPayload {callbackPayload}", callbackUrl, callbackPayload);

        // The whole callback and the logger go to Retry.IfThrowsAsync, so that helper, not this
        // method, deals with a call that throws.
        await Retry.IfThrowsAsync(async () =>
        {
            await _gwsClient.ExecuteCallbackAsync(callbackUrl, callbackPayload);
        }, _logger);
    }
}
