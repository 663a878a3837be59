/*
 * Describes one generated method: its name, the activity it wraps, an optional return parameter
 * and the ordered input parameters.
 */
using System.Activities;
using UiPath.CodedWorkflowsApiGenerator.Utils;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using System.Activities.DesignViewModels;
using UiPath.Activities.Contracts;

namespace UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata
{
    public record MethodMetadata
    {
        /// <summary>
        /// Used as the key in the context's method dictionary, so equal names collapse to one
        /// entry.
        /// </summary>
        public string MethodName { get; set; }
        public string ActivityName { get; set; }
        public ParameterMetadata ReturnParameter { get; set; }
        public List<ParameterMetadata> Parameters { get; set; }
    }
}
