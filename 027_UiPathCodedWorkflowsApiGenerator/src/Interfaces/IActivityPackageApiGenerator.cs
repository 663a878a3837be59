/*
 * Produces the generated syntax trees for a package, keyed by string.
 */
using Microsoft.CodeAnalysis;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    public interface IActivityPackageApiGenerator
    {
        Dictionary<string, SyntaxNode> GenerateServicePackage();
    }
}
