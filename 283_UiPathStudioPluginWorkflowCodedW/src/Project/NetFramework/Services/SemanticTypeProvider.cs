/*
 * Both AddSemanticInfo overloads return a completed task and leave their arguments untouched.
 */
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.CodedWorkflow.Shared.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    internal class SemanticTypeProvider : ISemanticTypeProvider
    {
        /// <summary>
        /// Neither the entry-point array nor the optional context is read, so a null array causes
        /// no error here.
        /// </summary>
        public Task AddSemanticInfo(ICodedWorkflowWithEntryPoint[] arrayOfEntrypoints, SemanticModelContext modelContext = null)
        {
            return Task.CompletedTask;
        }

        public Task AddSemanticInfo(SerializableTypeModel serializbleType)
        {
            return Task.CompletedTask;
        }
    }
}
