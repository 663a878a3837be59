using System.Activities.Presentation.Model;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Models;

namespace UiPath.Studio.Plugin.Workflow.Voyager.Services
{
    /// <summary>
    /// A transform that runs one activity of a workflow on its own: it tells which activities it
    /// can run, starts on one, and on Continue writes the workflow to run with the values that the
    /// user gave its variables.
    /// </summary>
    public interface IWorkflowTransformService
    {
        /// <summary>The command that offers the transform in the designer.</summary>
        ICommandDescription CommandDescription { get; }

        /// <summary>The help page shown while the user fills in the variables.</summary>
        string DocumentationLink { get; }

        /// <summary>The execution command that the prepared run starts with.</summary>
        ExecutionCommand ExecutionCommand { get; }

        bool CanExecute(ModelItem modelItem);

        string GetActivityId(ModelItem modelItem);

        bool Start(StartArgs args);

        Task<ContinueExecutionResult> Continue(ContinueExecutionArgs args);

        void Finish();
    }
}
