using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis.VisualBasic;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// VB.NET expression tokenizer: identifiers are compared ignoring case, as VB does.
/// </summary>
public sealed class VisualBasicExpressionTokenizer : ExpressionTokenizerBase
{
    private const string TempVariableDeclaration = "Dim _temp = ";

    private static readonly VisualBasicParseOptions ParseOptions = new(LanguageVersion.Latest, DocumentationMode.Parse, SourceCodeKind.Script);

    public override ExpressionLanguage ExpressionLanguage => ExpressionLanguage.VisualBasic;

    /// <summary>
    /// The expression parsed as the initial value of "Dim _temp = expression"; syntax errors stay in
    /// the clause's tree. Null when the text holds no declaration.
    /// </summary>
    public static EqualsValueSyntax GetFirstEquality(string expression)
    {
        var root = VisualBasicSyntaxTree.ParseText(TempVariableDeclaration + expression, ParseOptions).GetRoot();
        return root.DescendantNodes().OfType<EqualsValueSyntax>().FirstOrDefault();
    }

    /// <summary>
    /// The expression's node and all the nodes below it (trivia included), in source order.
    /// </summary>
    public static IEnumerable<SyntaxNode> GetRawRoslynSyntaxNodes(string expression)
    {
        return GetFirstEquality(expression)?.Value.DescendantNodesAndSelf(descendIntoTrivia: true) ?? Enumerable.Empty<SyntaxNode>();
    }

    private protected override SyntaxNode GetExpressionRoot(string expression) => GetFirstEquality(expression)?.Value;

    private protected override int PrefixLength => TempVariableDeclaration.Length;

    private protected override StringComparer IdentifierComparer => StringComparer.OrdinalIgnoreCase;

    private protected override string NullLiteral => VBConstants.Nothing;

    private protected override string NewKeyword => "New";

    private protected override bool IsIdentifierReference(SyntaxNode node)
    {
        if (node is not IdentifierNameSyntax identifier)
        {
            return false;
        }

        return node.Parent switch
        {
            MemberAccessExpressionSyntax memberAccess => memberAccess.Name != identifier,
            NameColonEqualsSyntax or QualifiedNameSyntax or TypeArgumentListSyntax => false,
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
        arguments = creation?.ArgumentList?.Arguments.Select(ArgumentText).ToArray() ?? Array.Empty<string>();
        return creation != null;
    }

    private protected override IEnumerable<SyntaxNode> GetInitializerElements(SyntaxNode root)
    {
        return root.DescendantNodesAndSelf().OfType<CollectionInitializerSyntax>().FirstOrDefault()?.Initializers;
    }

    private protected override bool IsInvocation(SyntaxNode root, out string methodName, out IEnumerable<string> arguments)
    {
        var invocation = root as InvocationExpressionSyntax;
        methodName = invocation?.Expression?.ToString();
        arguments = invocation?.ArgumentList?.Arguments.Select(ArgumentText) ?? Enumerable.Empty<string>();
        return invocation != null;
    }

    private protected override bool IsStringLiteral(SyntaxNode root, out string value)
    {
        value = root.IsKind(SyntaxKind.StringLiteralExpression) ? ((LiteralExpressionSyntax)root).Token.ValueText : null;
        return value != null;
    }

    private protected override string FormatPrimitive(object value) => SymbolDisplay.FormatPrimitive(value, quoteStrings: true, useHexadecimalNumbers: false);

    public override string EscapeStringLiteral(object rawString) => FormatPrimitive(rawString?.ToString() ?? string.Empty);

    private protected override string Unescape(string quotedText) => quotedText.Replace("\"\"", "\"");

    private static string ArgumentText(ArgumentSyntax argument)
    {
        return argument is SimpleArgumentSyntax simple ? simple.Expression.ToString() : argument.ToString();
    }
}
