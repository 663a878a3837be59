/*
 * Runs project analysis asynchronously, reporting progress through one event and the final
 * validation result through another; analysis can be cancelled.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;

public interface ICodeProjectShellService
{
    event EventHandler<AnalyzerUpdateModel> ProjectAnalyzeUpdated;
    event EventHandler<ItemValidationResult> ProjectAnalyzeFinished;

    Task AnalyzeProjectAsync();

    Task CancelAnalyzing();
}
