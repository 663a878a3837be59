/*
 * Passes type models through without adding semantic information.
 */
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.CodedWorkflow.Shared.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    internal class SemanticArgumentProviderProjectEndpoint : ISemanticArgumentProviderProjectEndpoint
    {
        /// <summary>
        /// Returns the same instance it received, unchanged, in a completed task; a null input
        /// yields a null result.
        /// </summary>
        public Task<SerializableTypeModel> AddSemanticInfo(SerializableTypeModel serializableTypeModel)
        {
            return Task.FromResult(serializableTypeModel);
        }
    }
}
