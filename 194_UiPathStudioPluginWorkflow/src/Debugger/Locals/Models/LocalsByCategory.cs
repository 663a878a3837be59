using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models
{
    /// <summary>
    /// The locals of one workflow, grouped by category (workflow variables, activity properties,
    /// arguments).
    /// </summary>
    [Serializable]
    public class LocalsByCategory : Dictionary<VariableCategory, List<VariableDescription>>
    {
        public LocalsByCategory(string workflowId)
        {
            WorkflowId = workflowId;
        }

        protected LocalsByCategory(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public string WorkflowId { get; }
    }
}
