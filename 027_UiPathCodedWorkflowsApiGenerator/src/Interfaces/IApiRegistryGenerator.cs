/*
 * Produces the syntax node of a generated registry.
 */
using Microsoft.CodeAnalysis;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    internal interface IApiRegistryGenerator
    {
        SyntaxNode GenerateRegistry();
    }
}
