/*
 * Provides an access token requested over a communication channel whose pipe name is given on the
 * command line. `Initialize` opens the channel only in integrated operation mode with a non-blank
 * pipe name and only then sets `IsAvailable`. Otherwise every token request throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.API;
using UiPath.UIAutomationNext.API.Models;

namespace UiPath.ClipboardAI.Services;

internal class UIAIntegrationClientService : IUIAIntegrationClientService
{
    private CommunicationChannelClient _channelClient;

    public bool IsAvailable { get; private set; }

    public void Initialize(ServiceInitializerContext context)
    {
        if (context.CommandLine.Data.OperationMode != OperationMode.Integrated || string.IsNullOrWhiteSpace(context.CommandLine.Data.IntegratedOutPipeName))
        {
            return;
        }

        _channelClient = new CommunicationChannelClient(context.CommandLine.Data.IntegratedOutPipeName);

        IsAvailable = true;
    }

    public async Task<string> GetAccessTokenAsync(bool refresh, CancellationToken token)
    {
        EnsureAvailableClient();

        // The `refresh` flag is passed through so the other side of the channel can be asked for a
        // refreshed token instead of the current one.
        var request = new GetAccessTokenForClipboardAIRequest() { IsRefreshRequested = refresh };
        var response = await _channelClient.ProcessRequest<GetAccessTokenForClipboardAIResponse>(
            request,
            token);

        // Returns null when the channel returns no response object.
        return response?.AccessToken;
    }

    private void EnsureAvailableClient()
    {
        if (!IsAvailable)
        {
            throw new InvalidOperationException("UIA Integration Client is not available");
        }
    }
}
