/*
 * Turns one method description into the member declarations that go into a generated interface and
 * into its implementing class.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    internal interface IActivityApiGenerator
    {
        IEnumerable<MemberDeclarationSyntax> GenerateInterfaceSyntaxMembers(MethodMetadata methodMetadata);
        IEnumerable<MemberDeclarationSyntax> GenerateClassSyntaxMembers(MethodMetadata methodMetadata);
    }
}
