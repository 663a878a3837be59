using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services.Common
{
    /// <summary>
    /// Reads the variables and arguments from the workflow's model: variables are those declared
    /// by the activities around the item; arguments are the properties of the workflow's activity
    /// builder.
    /// </summary>
    public class VariablesService : IVariablesService
    {
        private const string ArgumentsPropertyName = nameof(ActivityBuilder.Properties);

        public IEnumerable<ModelItem> GetVariables(IDesignerOwner designer, ModelItem scope) =>
            scope?.GetVariablesInScope() ?? Enumerable.Empty<ModelItem>();

        public IEnumerable<ModelItem> GetArgumentsAsVariables(IDesignerOwner designer)
        {
            var root = designer?.GetRootModelItem();
            var arguments = root?.Properties.Find(ArgumentsPropertyName);
            return arguments?.IsCollection == true && arguments.Collection != null
                ? arguments.Collection.ToList()
                : Enumerable.Empty<ModelItem>();
        }

        /// <summary>
        /// A variable's scope is the activity that declares it; an argument belongs to the whole
        /// workflow and names none. The value is not known at design time and stays empty.
        /// </summary>
        public VariableDescription CreateVariableDescription(ModelItem variableOrArgument, VariableCategory category, ModelItem scope)
        {
            var description = new VariableDescription
            {
                Name = variableOrArgument.GetVariableName(),
                Category = category,
                ScopedActivityName = variableOrArgument.IsArgument() ? null : variableOrArgument.GetHoldingParent()?.GetDisplayName(),
            };
            description.SetTypeName(variableOrArgument.GetModelItemType());
            return description;
        }
    }
}
