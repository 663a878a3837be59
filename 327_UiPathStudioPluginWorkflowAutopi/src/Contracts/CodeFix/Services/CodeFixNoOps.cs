using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Services;

/// <summary>
/// The code fix registered while the feature is off: never available, it suggests and applies nothing.
/// </summary>
public class CodeFixServiceNoOp : ICodeFixService
{
    public bool IsAvailable => false;

#pragma warning disable CS0067
    public event EventHandler<EventArgs> AvailabilityChanged;
#pragma warning restore CS0067

    public Task<bool> ApplySuggestion(CodeFixResponseModel fixSuggestion, CodeFixSuggestionData suggestionData, bool openDocument = false) => Task.FromResult(false);

    public Task<CodeFixResponseModel> GetFixSuggestionForContent(string fileContent, CodeFixSuggestionData suggestionData, List<CodeErrorModel> errors, CancellationToken ct = default) =>
        Task.FromResult<CodeFixResponseModel>(null);

    public Task<CodeFixResponseModel> GetFixSuggestion(CodeFixSuggestionData suggestionData, List<CodeErrorModel> errors, CancellationToken ct = default) =>
        Task.FromResult<CodeFixResponseModel>(null);
}

/// <summary>
/// The shell endpoint registered on every run, so the endpoint always resolves while the feature is off.
/// </summary>
public class CodeFixShellEndpointNoOp : CodeFixServiceNoOp, ICodeFixShellEndpoint
{
}
