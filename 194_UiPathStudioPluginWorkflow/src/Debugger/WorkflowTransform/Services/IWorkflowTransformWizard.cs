using System;
using System.Activities.Presentation.Model;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Voyager.Services;

namespace UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Services
{
    /// <summary>
    /// The project process's side of a guided run of one activity through a workflow transform:
    /// it starts on an activity, asks the shell for the variables' values, then prepares the run.
    /// </summary>
    public interface IWorkflowTransformWizard<TTransform> where TTransform : IWorkflowTransformService
    {
        bool IsActive { get; }

        event EventHandler<InitShellRequestArgs> InitShellRequest;

        bool CanStart(ModelItem modelItem);

        Task<bool> StartAsync(StartArgs args);

        AppDomainAwaitable<ContinueExecutionResult> Continue(ContinueExecutionArgs args);

        string GetActivityId(ModelItem modelItem);

        void Finish();
    }
}
