using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis.CSharp;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// C# expression tokenizer: identifiers are compared case-sensitively.
/// </summary>
public sealed class CSharpExpressionTokenizer : ExpressionTokenizerBase
{
    private const string TempVariableDeclaration = "var _temp = ";

    private static readonly CSharpParseOptions ParseOptions = new(LanguageVersion.Latest, DocumentationMode.Parse, SourceCodeKind.Script);

    public override ExpressionLanguage ExpressionLanguage => ExpressionLanguage.CSharp;

    /// <summary>
    /// The expression parsed as the initial value of "var _temp = expression;"; syntax errors stay in
    /// the clause's tree. Null when the text holds no declaration.
    /// </summary>
    public static EqualsValueClauseSyntax GetFirstEquality(string expression)
    {
        var root = CSharpSyntaxTree.ParseText(TempVariableDeclaration + expression + ";", ParseOptions).GetRoot();
        return root.DescendantNodes().OfType<EqualsValueClauseSyntax>().FirstOrDefault();
    }

    /// <summary>
    /// The expression's node and all the nodes below it, in source order.
    /// </summary>
    public static IEnumerable<SyntaxNode> GetRawRoslynSyntaxNodes(string expression)
    {
        return GetFirstEquality(expression)?.Value.DescendantNodesAndSelf() ?? Enumerable.Empty<SyntaxNode>();
    }

    private protected override SyntaxNode GetExpressionRoot(string expression) => GetFirstEquality(expression)?.Value;

    private protected override int PrefixLength => TempVariableDeclaration.Length;

    private protected override StringComparer IdentifierComparer => StringComparer.Ordinal;

    private protected override string NullLiteral => CSharpConstants.Null;

    private protected override string NewKeyword => "new";

    private protected override bool IsIdentifierReference(SyntaxNode node)
    {
        if (node is not IdentifierNameSyntax identifier)
        {
            return false;
        }

        return node.Parent switch
        {
            MemberAccessExpressionSyntax memberAccess => memberAccess.Name != identifier,
            MemberBindingExpressionSyntax or NameColonSyntax or NameEqualsSyntax or QualifiedNameSyntax or TypeArgumentListSyntax => false,
            ObjectCreationExpressionSyntax creation => creation.Type != identifier,
            _ => true
        };
    }

    private protected override bool IsLiteral(SyntaxNode node, out object value)
    {
        value = (node as LiteralExpressionSyntax)?.Token.Value;
        return node is LiteralExpressionSyntax;
    }

    private protected override bool IsObjectCreation(SyntaxNode node, out string typeName, out string[] arguments)
    {
        var creation = node as ObjectCreationExpressionSyntax;
        typeName = creation?.Type.ToString();
        arguments = creation?.ArgumentList?.Arguments.Select(argument => argument.Expression.ToString()).ToArray() ?? Array.Empty<string>();
        return creation != null;
    }

    private protected override IEnumerable<SyntaxNode> GetInitializerElements(SyntaxNode root)
    {
        return root.DescendantNodesAndSelf()
                   .OfType<InitializerExpressionSyntax>()
                   .FirstOrDefault(initializer => initializer.IsKind(SyntaxKind.CollectionInitializerExpression) || initializer.IsKind(SyntaxKind.ArrayInitializerExpression))
                   ?.Expressions;
    }

    private protected override bool IsInvocation(SyntaxNode root, out string methodName, out IEnumerable<string> arguments)
    {
        var invocation = root as InvocationExpressionSyntax;
        methodName = invocation?.Expression.ToString();
        arguments = invocation?.ArgumentList.Arguments.Select(argument => argument.Expression.ToString());
        return invocation != null;
    }

    private protected override bool IsStringLiteral(SyntaxNode root, out string value)
    {
        value = root.IsKind(SyntaxKind.StringLiteralExpression) ? ((LiteralExpressionSyntax)root).Token.ValueText : null;
        return value != null;
    }

    private protected override string FormatPrimitive(object value) => SymbolDisplay.FormatPrimitive(value, quoteStrings: true, useHexadecimalNumbers: false);

    public override string EscapeStringLiteral(object rawString) => SymbolDisplay.FormatLiteral(rawString?.ToString() ?? string.Empty, quote: true);

    private protected override string Unescape(string quotedText)
    {
        try
        {
            return Regex.Unescape(quotedText);
        }
        catch (ArgumentException)
        {
            // An escape that C# doesn't know either; only the escaped quotes are replaced.
            return quotedText.Replace("\\\"", "\"");
        }
    }
}
