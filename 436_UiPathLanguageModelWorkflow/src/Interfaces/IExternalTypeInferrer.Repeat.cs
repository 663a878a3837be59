using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Interfaces
{
    /// <summary>
    /// The external type inferrer is wrapping a serie of queries towards different resource types
    /// </summary>
    internal interface IExternalTypeInferrer
    {
        /// <summary>
        /// Returns null when no concrete type is found.
        /// </summary>
        Task<Type> TryResolveActivityType(string genericActivityTypeStr, IDictionary<string, ParameterModel> props, WorkflowDeserializerContext context);
        /// <summary>
        /// A null result means no job types could be inferred.
        /// </summary>
        Task<JitUtils.JobTypes?> TryResolveJobTypes(string processName, WorkflowDeserializerContext context);
    }
}
