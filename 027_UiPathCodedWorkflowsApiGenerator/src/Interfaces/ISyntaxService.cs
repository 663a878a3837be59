/*
 * Declares the Roslyn syntax-building operations an implementation must supply to produce C# code.
 * They cover parameter and return types, return and assignment statements, fields, a constructor,
 * execution statements, property declarations, string and type array expressions, and a
 * registration method with its attribute list and using directives.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    /// <summary>
    /// With no access modifier, this interface is internal to its assembly, unlike the public
    /// builder interface.
    /// </summary>
    interface ISyntaxService
    {
        ParameterSyntax BuildParameterSyntax(ParameterMetadata parameter);

        TypeSyntax BuildReturnTypeSyntax(ParameterMetadata parameter);

        ReturnStatementSyntax BuildReturnStatementSyntax(ParameterMetadata returnParameter);

        /// <summary>
        /// Takes the whole parameter list in one call and returns an array, so several statements
        /// can be spliced into one method body.
        /// </summary>
        StatementSyntax[] BuildAssignmentsForOutArguments(List<ParameterMetadata> parametersMetadata);

        MemberDeclarationSyntax[] BuildFieldDeclarations();

        ConstructorDeclarationSyntax BuildConstructorDeclaration(string className);

        StatementSyntax[] BuildExecutionNodes(string methodName, List<ParameterMetadata> parameters, ParameterMetadata returnParameter);

        LocalDeclarationStatementSyntax BuildPropertiesDeclarationSyntax(List<ParameterMetadata> parameters);

        PropertyDeclarationSyntax BuildPropertyDeclarationSyntax(string propertyName, string propertyType, ExpressionSyntax initializerExpression);

        ExpressionSyntax BuildArrayCreationWithStringsExpressionSyntax(IEnumerable<string> initializerArrayElements);

        ExpressionSyntax BuildArrayCreationWithTypesExpressionSyntax(IEnumerable<string> initializerArrayElements);

        MethodDeclarationSyntax BuildRegisterMethod();

        AttributeListSyntax BuildRegistryAttributeList();

        UsingDirectiveSyntax[] BuildRegistryUsings();
    }
}
