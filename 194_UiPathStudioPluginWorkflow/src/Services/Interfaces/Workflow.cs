/*
 * Serializable descriptions of workflow arguments and of activity type information.
 * WorkflowArgumentInfo<TArg> fills in its argument type, value type and direction from TArg when
 * it is constructed. It exposes the base class values through IWorkflowArgumentInfo.
 */
using System;
using System.Activities;
using System.Linq;

using Newtonsoft.Json;

using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    [Serializable]
    public class WorkflowArgumentInfo<TArg> : global::UiPath.Project.WorkflowArgumentInfo, IWorkflowArgumentInfo where TArg : Argument
    {
        public WorkflowArgumentInfo() : base()
        {
            var argumentType = typeof(TArg);
            this.ArgumentType = argumentType.AssemblyQualifiedName;
            // Single() needs TArg to have exactly one generic argument. For example,
            // InArgument<string> gives the string type's assembly-qualified name, but the
            // non-generic Argument type makes Single() throw.
            Type = argumentType.GetGenericArguments().Single().AssemblyQualifiedName;
            Direction = argumentType.DirectionFromType();
        }

        public string ArgumentType { get; }

        #region local explicit interface implementation

        ArgumentDirection IWorkflowArgumentInfo.Direction => Direction;

        string IWorkflowArgumentInfo.Name => Name;

        bool IWorkflowArgumentInfo.Required => Required;

        string IWorkflowArgumentInfo.Type => Type;

        #endregion
    }

    [Serializable]
    public class WorkflowInformation : IActivityTypeInformation
    {
        /// <summary>
        /// The tooltip.
        /// </summary>
        public string Tooltip { get; set; }

        /// <summary>
        /// the document link
        /// </summary>
        public string HelpLink { get; set; }
    }
}
