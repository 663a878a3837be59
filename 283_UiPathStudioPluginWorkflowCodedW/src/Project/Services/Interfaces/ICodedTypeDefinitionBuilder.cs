using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

/// <summary>
/// Builds the text of the type definitions that the code assistants are given: the types of a file or a named
/// type (or every type), optionally with inherited members and the types they use, to a depth.
/// </summary>
public interface ICodedTypeDefinitionBuilder
{
    ICodedTypeDefinitionBuilder FromPath(string path);

    ICodedTypeDefinitionBuilder FromType(string type);

    ICodedTypeDefinitionBuilder IncludeAllTypes();

    ICodedTypeDefinitionBuilder WithInheritedMembers();

    ICodedTypeDefinitionBuilder WithRelatedTypeDefinitions(int maxDepth = 2);

    Task<string> Build();
}
