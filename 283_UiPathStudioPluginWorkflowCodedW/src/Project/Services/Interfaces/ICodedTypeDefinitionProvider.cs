using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

/// <summary>The definitions of the types declared in the project's code files: by type name, by file, and those already cached.</summary>
public interface ICodedTypeDefinitionProvider
{
    Task<TypeDefinitionModel> GetTypeDefinition(string type);

    Task<IEnumerable<TypeDefinitionModel>> GetTypeDefinitions(string filePath);

    Task<IEnumerable<TypeDefinitionModel>> GetCachedTypes();
}
