using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;

/// <summary>
/// Asks for a fix of a coded workflow's compile errors and applies an accepted fix to its editor.
/// </summary>
public interface ICodeFixService : IWithObservableAvailability
{
    Task<bool> ApplySuggestion(CodeFixResponseModel fixSuggestion, CodeFixSuggestionData suggestionData, bool openDocument = false);

    Task<CodeFixResponseModel> GetFixSuggestionForContent(string fileContent, CodeFixSuggestionData suggestionData, List<CodeErrorModel> errors, CancellationToken ct = default);

    Task<CodeFixResponseModel> GetFixSuggestion(CodeFixSuggestionData suggestionData, List<CodeErrorModel> errors, CancellationToken ct = default);
}

/// <summary>
/// The shell process's side of the code fix: it forwards the calls to the project process.
/// </summary>
public interface ICodeFixShellEndpoint : ICodeFixService
{
}

/// <summary>
/// The project process's side of the code fix.
/// </summary>
public interface ICodeFixProjectEndpoint : ICodeFixService
{
    Task<bool> GetIsAvailable();
}
