using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services.Common
{
    /// <summary>
    /// The variables and arguments that an activity of an open workflow can read, and their
    /// descriptions as the locals panel shows them.
    /// </summary>
    public interface IVariablesService
    {
        /// <summary>The variables in scope at the item, nearest first.</summary>
        IEnumerable<ModelItem> GetVariables(IDesignerOwner designer, ModelItem scope);

        /// <summary>The workflow's arguments.</summary>
        IEnumerable<ModelItem> GetArgumentsAsVariables(IDesignerOwner designer);

        VariableDescription CreateVariableDescription(ModelItem variableOrArgument, VariableCategory category, ModelItem scope);
    }
}
