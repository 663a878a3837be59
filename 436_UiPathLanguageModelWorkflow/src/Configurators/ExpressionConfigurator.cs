/*
 * Checks C# expressions and works out their result types against the variables, assemblies and
 * namespaces in scope of a deserializer context, using Roslyn. IsExpressionValidAsync writes one
 * using line per namespace, then one lambda whose parameters are the scope variables and whose
 * body is the expression. It compiles that text and reports only the error diagnostics from the
 * lambda onward. GetExpressionReturnTypeAsync evaluates the same kind of lambda as a script and
 * reads its return type. Both first unescape backslash sequences outside double-quoted literals.
 */
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Scripting;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Configurators;

internal class ExpressionConfigurator : IExpressionConfigurator
{
    private readonly IAssemblyMetadataService _assemblyMetadataService;

    /// <summary>
    /// Regex pattern to more efficiently handle the unescaping part in the BuildSyntaxtTree method
    /// </summary>
    private const string StringChunkingPattern = "(\"(?:\"\"|[^\"])*\")|([^\"]+)|(\")";

    public ExpressionConfigurator(IAssemblyMetadataService assemblyMetadataService)
    {
        _assemblyMetadataService = assemblyMetadataService;
    }

    /// <summary>
    /// Check if the provided expression is valid in the provided context
    /// </summary>
    /// <param name="expression"></param>
    /// <param name="context"></param>
    /// <param name="evalType"></param>
    /// <returns></returns>
    public Task<bool> IsExpressionValidAsync(
        string expression,
        WorkflowDeserializerContext context,
        Type? evalType = null
    )
    {
        try
        {
            var variablesToBeUsed = context
                .GetCurrentScopeVariables()
                .ToDictionary(v => v.Key, v => v.Value);
            var scopeAssemblies = context.GetCurrentScopeAssemblies();
            var namespaces = _assemblyMetadataService.GetCurrentScopeNamespaces(context).ToList();

            var syntaxTree = BuildSyntaxTree(expression, variablesToBeUsed, namespaces, evalType);

            var references = _assemblyMetadataService.GetAssemblyReferences(scopeAssemblies);
            var compilation = CSharpCompilation.Create(
                "ValidateExpression",
                new[] { syntaxTree },
                references
            );

            var diagnostics = compilation.GetSemanticModel(syntaxTree).GetDiagnostics();
            var expressionLambdaLinePos = namespaces.Count;
            var errorsWithOffset = diagnostics
                .Where(d => d.Location.GetLineSpan().StartLinePosition.Line >= expressionLambdaLinePos)
                .ToList();
            if (errorsWithOffset.Any(d => d.Severity == DiagnosticSeverity.Error))
            {
                // The error is always collected and never thrown here, whatever the options say;
                // the caller only sees false.
                context.ThrowOrAddError(
                    $"The following errors were detected: for expression {expression}: {string.Join(Environment.NewLine, errorsWithOffset)}",
                    doThrow: false
                );
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }
        catch (Exception)
        {
            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// Builds the code snippet to be evically by the roslyn analyzer, using the initially resolved expression
    /// </summary>
    /// <param name="expression"></param>
    /// <param name="variablesToBeUsed"></param>
    /// <param name="requiredNamespaces"></param>
    /// <param name="evalType"></param>
    /// <returns></returns>
    private static SyntaxTree BuildSyntaxTree(
        string expression,
        Dictionary<string, Type> variablesToBeUsed,
        IEnumerable<string> requiredNamespaces,
        Type? evalType = null
    )
    {
        var codeBuilder = new System.Text.StringBuilder();
        foreach (var ns in requiredNamespaces)
        {
            codeBuilder.AppendLine($"using {ns};");
        }

        // Unescaping happens before the cast and lambda are wrapped around the expression, so only
        // the caller's text is changed.
        expression = UnescapeOutsideStringLiterals(expression);

        if (evalType != null)
        {
            // For an int target and expression x the body becomes (int)(x). A value that cannot be
            // cast then fails compilation.
            expression = $"({evalType.GetClosedGenericTypeName()})({expression})";
        }

        var lambda =
            "("
            + string.Join(
                ", ",
                variablesToBeUsed.Select(kv => $"{kv.Value.GetClosedGenericTypeName()} {kv.Key}")
            )
            + ") => "
            + expression;

        codeBuilder.AppendLine($"var lambda = {lambda};");

        return CSharpSyntaxTree.ParseText(codeBuilder.ToString());
    }

    public async Task<Type?> GetExpressionReturnTypeAsync(
        string expression,
        WorkflowDeserializerContext context,
        bool doThrow
    )
    {
        var variablesToBeUsed = context
            .GetCurrentScopeVariables()
            .ToDictionary(v => v.Key, v => v.Value);
        // A bare variable name returns its scope type at once, with no script compilation.
        if (variablesToBeUsed.Any(var => var.Key == expression))
        {
            return variablesToBeUsed.First(var => var.Key == expression).Value;
        }

        var lambda =
            "("
            + string.Join(
                ", ",
                variablesToBeUsed.Select(kv => $"{kv.Value.GetClosedGenericTypeName()} {kv.Key}")
            )
            + ") => "
            + UnescapeOutsideStringLiterals(expression);

        var assemblies = context.GetCurrentScopeAssemblies();
        var references = _assemblyMetadataService.GetAssemblyReferences(assemblies);
        var namespaces = _assemblyMetadataService.GetCurrentScopeNamespaces(context);

        // References and namespaces match those used in validation, but the namespaces go in as
        // script imports rather than using lines.
        var options = ScriptOptions.Default.WithReferences(references).AddImports(namespaces);

        Type? expressionReturnType = null;
        // The check runs before any evaluation, so text such as a + 1; b, which parses as two
        // statements, is rejected instead of executed.
        if (!IsSingleLambdaExpression(lambda))
        {
            context.ThrowOrAddError(
                $"Failed to compile `{expression}` " + "The expression must be a single C# expression.",
                doThrow: doThrow
            );
            return expressionReturnType;
        }

        try
        {
            var result = await CSharpScript.EvaluateAsync(lambda, options);

            // Evaluating the script yields the lambda as a delegate, and its Method.ReturnType is
            // the expression's type; (int x) => x + 1 gives Int32.
            expressionReturnType = (Type)((dynamic)result).Method.ReturnType;
        }
        catch (CompilationErrorException ex)
        {
            context.ThrowOrAddError(
                $"Failed to compile `{expression}` " + ex.Message,
                doThrow: doThrow
            );
        }
        catch (Exception ex)
        {
            context.ThrowOrAddError($"Failed to evaluate `{expression}` " + ex.Message, doThrow);
        }

        return expressionReturnType;
    }

    internal static string UnescapeOutsideStringLiterals(string expression)
    {
        // With no quote in the text the whole string is unescaped in one call, so a backslash-t
        // becomes a tab.
        if (!expression.Contains('"'))
        {
            return Regex.Unescape(expression);
        }

        var resultBuilder = new System.Text.StringBuilder();
        foreach (Match match in Regex.Matches(expression, StringChunkingPattern))
        {
            // A chunk that starts and ends with a quote is copied verbatim, and this includes a
            // lone quote. Every other chunk has its escapes resolved.
            resultBuilder.Append(
                match.Value.StartsWith('"') && match.Value.EndsWith('"')
                    ? match.Value
                    : Regex.Unescape(match.Value)
            );
        }

        return resultBuilder.ToString();
    }

    private static bool IsSingleLambdaExpression(string code)
    {
        // Script parsing allows a top-level expression statement. The code passes only if there
        // are no errors, usings, externs or attributes, and exactly one member that is a global
        // statement wrapping a lambda.
        var tree = CSharpSyntaxTree.ParseText(
            code,
            CSharpParseOptions.Default.WithKind(SourceCodeKind.Script)
        );
        var root = (CompilationUnitSyntax)tree.GetRoot();
        return !root.GetDiagnostics().Any(d => d.Severity == DiagnosticSeverity.Error)
            && root.Usings.Count == 0
            && root.Externs.Count == 0
            && root.AttributeLists.Count == 0
            && root.Members.Count == 1
            && root.Members[0]
                is GlobalStatementSyntax { Statement: ExpressionStatementSyntax { Expression: LambdaExpressionSyntax } };
    }
}
