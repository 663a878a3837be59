/*
 * Turns one activity's MethodMetadata into Roslyn method declarations: a bodiless signature ending
 * in a semicolon for an interface, and a public method with a generated body for a class. Both
 * paths sort the parameters the same way and build two overloads through BuildMethodDeclaration,
 * one with all parameters and one with only the required ones. The second overload is emitted only
 * when it differs from the first. Every type, parameter and body statement is produced by the
 * injected ISyntaxService.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Utils;

namespace UiPath.CodedWorkflowsApiGenerator.Services
{
    internal class ActivityApiGenerator : IActivityApiGenerator
    {
        private readonly ISyntaxService _syntaxService;

        public ActivityApiGenerator(ISyntaxService syntaxService)
        {
            _syntaxService = syntaxService;
        }

        public IEnumerable<MemberDeclarationSyntax> GenerateInterfaceSyntaxMembers(MethodMetadata methodMetadata)
        {
            // All parameters are included, with those without a default first because false sorts
            // before true, and each group is kept in OrderIndex order, so optional parameters end
            // the list.
            var orderedParametersWithDefault = methodMetadata.Parameters
                .OrderBy(p => p.HasDefault)
                .ThenBy(p => p.OrderIndex).ToList();
            // Only required parameters are kept here, sorted the same way, to form the shorter
            // overload.
            var orderedParametersWithoutDefault = methodMetadata.Parameters
                .Where(p => p.IsRequired)
                .OrderBy(p => p.HasDefault)
                .ThenBy(p => p.OrderIndex).ToList();

            var method = BuildMethodDeclaration(methodMetadata.MethodName, orderedParametersWithDefault,
                methodMetadata.ReturnParameter);
            var methodWithOnlyRequiredParameters = BuildMethodDeclaration(methodMetadata.MethodName,
                orderedParametersWithoutDefault,
                methodMetadata.ReturnParameter);

            // Interface members have no body, so the declaration is closed with a semicolon;
            // output uses four-space indentation and CRLF line endings.
            yield return method.WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken))
                .NormalizeWhitespace("    ", "\r\n");

            // When every parameter is required, the two declarations are structurally the same, so
            // only one is yielded and no duplicate member is produced.
            if (!method.IsEquivalentTo(methodWithOnlyRequiredParameters))
            {
                yield return methodWithOnlyRequiredParameters
                    .WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken))
                    .NormalizeWhitespace("    ", "\r\n");
            }
        }

        public IEnumerable<MemberDeclarationSyntax> GenerateClassSyntaxMembers(MethodMetadata methodMetadata)
        {
            var orderedParametersWithDefault = methodMetadata.Parameters
                .OrderBy(p => p.HasDefault)
                .ThenBy(p => p.OrderIndex).ToList();
            var orderedParametersWithoutDefault = methodMetadata.Parameters
                .Where(p => p.IsRequired)
                .OrderBy(p => p.HasDefault)
                .ThenBy(p => p.OrderIndex).ToList();

            // hasImplementation adds the public modifier and the generated body to the
            // declaration.
            MethodDeclarationSyntax method = BuildMethodDeclaration(methodMetadata.MethodName,
                orderedParametersWithDefault,
                methodMetadata.ReturnParameter, hasImplementation: true);
            MethodDeclarationSyntax methodWithOnlyRequiredParameters = BuildMethodDeclaration(
                methodMetadata.MethodName, orderedParametersWithoutDefault,
                methodMetadata.ReturnParameter, hasImplementation: true);

            yield return method.NormalizeWhitespace("    ", "\r\n");

            if (!method.IsEquivalentTo(methodWithOnlyRequiredParameters))
            {
                yield return methodWithOnlyRequiredParameters.NormalizeWhitespace("    ", "\r\n");
            }
        }

        private MethodDeclarationSyntax BuildMethodDeclaration(string methodName,
            List<ParameterMetadata> parameters,
            ParameterMetadata returnParameter,
            bool hasImplementation = false)
        {
            // returnParameter is passed to the syntax service as is, including null, and that
            // service decides the rendered return type.
            MethodDeclarationSyntax method =
                SyntaxFactory.MethodDeclaration(_syntaxService.BuildReturnTypeSyntax(returnParameter), methodName);

            method = method.AddParameterListParameters(parameters.Select(p => _syntaxService.BuildParameterSyntax(p)).ToArray());

            // Statements are appended in this order: parameter properties, execution nodes,
            // out-argument assignments, then the return. The return must come last so that the
            // earlier statements stay reachable.
            if (hasImplementation)
            {
                method = method.AddModifiers(SyntaxFactory.Token(SyntaxKind.PublicKeyword));
                method = method.AddBodyStatements(_syntaxService.BuildPropertiesDeclarationSyntax(parameters));
                method = method.AddBodyStatements(_syntaxService.BuildExecutionNodes(methodName, parameters, returnParameter));
                method = method.AddBodyStatements(_syntaxService.BuildAssignmentsForOutArguments(parameters));
                // No return statement is added when there is no return parameter.
                if (returnParameter != null)
                {
                    ReturnStatementSyntax returnStatement = _syntaxService.BuildReturnStatementSyntax(returnParameter);
                    method = method.AddBodyStatements(returnStatement);
                }
            }

            return method;
        }
    }
}
