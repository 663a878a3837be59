using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Executor.Debugger.Api.Models.FlowControl;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Common.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Models
{
    /// <summary>
    /// What a transform wizard starts from: the activity that the user picked, in its designer.
    /// </summary>
    public class StartArgs
    {
        public IDesignerOwner Designer { get; set; }

        public IDesignerContext DesignerContext { get; set; }

        public ModelItem ModelItem { get; set; }

        public string WorkflowFilePath { get; set; }
    }

    /// <summary>
    /// What the wizard asks the shell to show before the run: the activity, its variables to fill
    /// in, the command that starts the run and the help page.
    /// </summary>
    [Serializable]
    public class InitShellRequestArgs : EventArgs
    {
        public IDesignerContext DesignerContext { get; set; }

        public List<VariableDescription> Variables { get; set; }

        public string ActivityName { get; set; }

        public string DocumentationLink { get; set; }

        public ExecutionCommand ExecutionCommand { get; set; }
    }

    /// <summary>
    /// The values (as expressions) that the user gave the variables, by variable name.
    /// </summary>
    [Serializable]
    public class ContinueExecutionArgs
    {
        public Dictionary<string, string> VariableValues { get; set; }
    }

    /// <summary>
    /// The run that the transform prepared, or the error that keeps it from running.
    /// </summary>
    [Serializable]
    public class ContinueExecutionResult
    {
        public string Error { get; set; }

        public ExecutionContext ExecutionContext { get; set; }
    }

    /// <summary>
    /// The generated workflow that runs in place of the original, the map from its activity ids
    /// to the original's, and the values to set when the run starts.
    /// </summary>
    [Serializable]
    public class ExecutionContext
    {
        public string OriginalWorkflowFilePath { get; set; }

        public string GeneratedWorkflowFilePath { get; set; }

        public Dictionary<string, string> IdMap { get; set; }

        public IFlowControlAction[] FlowControlActions { get; set; }
    }
}
