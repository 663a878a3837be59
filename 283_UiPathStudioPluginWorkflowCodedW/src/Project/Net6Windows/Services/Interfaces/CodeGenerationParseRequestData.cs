/*
 * Carries the input for parsing one generation result: the Roslyn type and method declarations
 * that were targeted, together with the raw generation result.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;


public record CodeGenerationParseRequestData
{
    public BaseTypeDeclarationSyntax TargetObject;
    public MethodDeclarationSyntax TargetMethod;
    public CodeGenerationRawResult CodeGenerationResult;
}
