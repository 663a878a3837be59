/*
 * Resolves any type declaration syntax to the same empty type definition model.
 */
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.Studio.CodedWorkflow.Shared.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    public class SyntacticTypeDefinitionResolver : ISyntacticTypeDefinitionResolver
    {
        /// <summary>
        /// declarationSyntax is not inspected; the model gets empty strings for its first two
        /// arguments and null for the last three.
        /// </summary>
        public Task<TypeDefinitionModel> GetTypeDefinition(TypeDeclarationSyntax declarationSyntax)
        {
            return Task.FromResult(new TypeDefinitionModel(string.Empty, string.Empty, null, null, null));
        }
    }
}
