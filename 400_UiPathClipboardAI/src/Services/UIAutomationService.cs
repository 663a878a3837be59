/*
 * Forwards data-extraction requests to a UI automation client that is built on the first call
 * rather than at construction, so every later call reuses that same client instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Client;
using UiPath.UIAutomationNext.Activities.Design.Client.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class UIAutomationService : IUIAutomationService
{
    /// <summary>
    /// Lazy with its default mode creates the client at most once, even when the first calls come
    /// from several threads.
    /// </summary>
    private readonly Lazy<IUIAutomationClient> _uiAutomationClient;

    public UIAutomationService()
    {
        _uiAutomationClient = new Lazy<IUIAutomationClient>(() => new UiPath.UIAutomationNext.Activities.Design.Client.UIAutomationClient());
    }

    public Task<IExtractDataResponse?> ExtractDataAsync(IExtractDataRequest request, IProgressCallback callback, CancellationToken token)
    {
        return _uiAutomationClient.Value.ExtractDataAsync(request, callback, token);
    }
}
