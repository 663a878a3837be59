/*
 * Returns, for any input, either one type definition model with empty strings and null remaining
 * parts or an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    public class CodedTypeDefinitionProvider : ICodedTypeDefinitionProvider
    {
        public Task<TypeDefinitionModel> GetTypeDefinition(string type)
        {
            // Builds a new TypeDefinitionModel on each call; the type argument is not used, so
            // every requested type gets an identical result.
            return Task.FromResult(new TypeDefinitionModel(string.Empty, string.Empty, null, null, null));
        }

        /// <summary>
        /// filePath is ignored, and the sequence is always empty.
        /// </summary>
        public Task<IEnumerable<TypeDefinitionModel>> GetTypeDefinitions(string filePath)
        {
            return Task.FromResult(Enumerable.Empty<TypeDefinitionModel>());
        }

        public Task<IEnumerable<TypeDefinitionModel>> GetCachedTypes()
        {
            return Task.FromResult(Enumerable.Empty<TypeDefinitionModel>());
        }
    }
}
