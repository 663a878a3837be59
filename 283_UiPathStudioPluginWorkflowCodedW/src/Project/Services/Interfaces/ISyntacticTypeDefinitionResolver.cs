using System.Threading.Tasks;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.Studio.CodedWorkflow.Shared.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

/// <summary>The definition of a type read from its declaration's syntax alone.</summary>
public interface ISyntacticTypeDefinitionResolver
{
    Task<TypeDefinitionModel> GetTypeDefinition(TypeDeclarationSyntax declarationSyntax);
}
