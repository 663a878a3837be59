using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Collects what a field execution did, up to the configured number of collections per run.
/// </summary>
internal interface IExecutionDataCollectionService
{
    void ResetDataCollection();

    Task SendFieldExecutionDataCollection(Guid executionId, FieldExecutionResult result, IUiNodeX targetApp);
}
