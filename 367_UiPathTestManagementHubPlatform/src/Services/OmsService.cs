/*
 * Posts a status update to an OMS callback URL. A blank URL is rejected first, the call is retried
 * through Retry.IfThrowsAsync, and an HTTP API failure is logged rather than rethrown.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Oms;
using UiPath.TestManagementHub.Platform.Abstractions.Services;

namespace UiPath.TestManagementHub.Platform.Services;

public class OmsService : IOmsService
{
    private readonly IOmsClient _omsClient;
    private readonly ILogger<OmsService> _logger;

    public OmsService(IOmsClient omsClient, ILogger<OmsService> logger)
    {
        _omsClient = omsClient;
        _logger = logger;
    }

    public async Task UpdateStatusOnOmsAsync(string callbackUrl, OmsRequestDto omsRequestDto)
    {
        // This runs outside the try, so the ArgumentNullException for a null, empty or whitespace
        // URL always reaches the caller.
        ValidateCallbackUrl(callbackUrl);
        _logger.LogInformation("Executing callback to OMS: CallbackUrl {callbackUrl}", callbackUrl);
        try
        {
            await Retry.IfThrowsAsync(async () => await _omsClient.ExecuteCallbackAsync(callbackUrl, omsRequestDto),
                _logger);
        }
        catch (HttpClientApiException ex)
        {
            // Only HttpClientApiException is swallowed once retrying ends; any other exception
            // type propagates to the caller.
            _logger.LogError(ex,
                "Failed updating status to OMS on the callbackUrl: {callbackUrl} with http status code {statusCode}",
                callbackUrl, ex.StatusCode);
        }
    }

    private void ValidateCallbackUrl(string callbackUrl)
    {
        if (callbackUrl.IsNullOrWhiteSpace())
        {
            _logger.LogError("CallbackUrl is empty.");
            throw new ArgumentNullException(nameof(callbackUrl));
        }
    }
}
