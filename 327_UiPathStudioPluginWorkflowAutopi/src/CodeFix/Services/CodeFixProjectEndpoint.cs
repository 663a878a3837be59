/*
 * Exposes the project-process code-fix service to the shell as a two-way endpoint whose
 * counterpart is ICodeFixShellEndpoint. Each request method forwards straight to the injected
 * ICodeFixService and awaits its result, so all suggestion and apply logic lives in that service.
 * Availability is mirrored: IsAvailable reads the service's current value, GetIsAvailable wraps
 * that value in a completed task, and the constructor's subscription re-raises the service's
 * AvailabilityChanged with this endpoint as the sender.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Services;

internal sealed class CodeFixProjectEndpoint : TwoWayProjectEndpointBase<ICodeFixShellEndpoint>,ICodeFixProjectEndpoint
{
    private readonly ICodeFixService _codeFixService;
    
    public CodeFixProjectEndpoint(ICodeFixService codeFixService)
    {
        _codeFixService = codeFixService;
        _codeFixService.AvailabilityChanged += (s, e) => CodeFixService_AvailabilityChanged();
    }

    public bool IsAvailable => _codeFixService.IsAvailable;
    
    public event EventHandler<EventArgs> AvailabilityChanged;

    public async Task<bool> ApplySuggestion(CodeFixResponseModel fixSuggestion, CodeFixSuggestionData suggestionData, bool openDocument = false)
    {
        return await _codeFixService.ApplySuggestion(fixSuggestion, suggestionData, openDocument);
    }

    public async Task<CodeFixResponseModel> GetFixSuggestionForContent(string fileContent, CodeFixSuggestionData suggestionData, List<CodeErrorModel> errors, CancellationToken ct = default)
    {
        return await _codeFixService.GetFixSuggestionForContent(fileContent, suggestionData, errors, ct);
    }

    public async Task<CodeFixResponseModel> GetFixSuggestion(CodeFixSuggestionData suggestionData, List<CodeErrorModel> errors, CancellationToken ct = default)
    {
        return await _codeFixService.GetFixSuggestion(suggestionData, errors, ct);
    }

    public Task<bool> GetIsAvailable()
    {
        return Task.FromResult(IsAvailable);
    }

    /// <summary>
    /// The null-conditional invoke means that a change is dropped when nothing is subscribed to
    /// this endpoint.
    /// </summary>
    private void CodeFixService_AvailabilityChanged() => AvailabilityChanged?.Invoke(this, EventArgs.Empty);
}
