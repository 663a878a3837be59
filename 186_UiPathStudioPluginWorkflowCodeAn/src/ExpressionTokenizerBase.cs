using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionTokens;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis;

/// <summary>
/// The walk that both languages' tokenizers share: the expression is parsed as the initial value of a
/// variable declaration, and its identifier references, object creations and literals become flat
/// tokens in source order, with their depth below the expression's root and their span in the
/// expression text.
/// </summary>
public abstract class ExpressionTokenizerBase : IExpressionTokenizer
{
    public abstract ExpressionLanguage ExpressionLanguage { get; }

    /// <summary>The expression's root node, or null when the text holds none.</summary>
    private protected abstract SyntaxNode GetExpressionRoot(string expression);

    /// <summary>The length of the declaration text put before the expression.</summary>
    private protected abstract int PrefixLength { get; }

    private protected abstract StringComparer IdentifierComparer { get; }

    /// <summary>A name that refers to a variable, argument, type or method, rather than a member after a dot, an argument's name or a part of a type name.</summary>
    private protected abstract bool IsIdentifierReference(SyntaxNode node);

    private protected abstract bool IsLiteral(SyntaxNode node, out object value);

    private protected abstract bool IsObjectCreation(SyntaxNode node, out string typeName, out string[] arguments);

    /// <summary>The elements of the first collection or array initializer, or null when there is none.</summary>
    private protected abstract IEnumerable<SyntaxNode> GetInitializerElements(SyntaxNode root);

    private protected abstract bool IsInvocation(SyntaxNode root, out string methodName, out IEnumerable<string> arguments);

    private protected abstract bool IsStringLiteral(SyntaxNode root, out string value);

    private protected abstract string FormatPrimitive(object value);

    private protected abstract string NullLiteral { get; }

    private protected abstract string NewKeyword { get; }

    public abstract string EscapeStringLiteral(object rawString);

    /// <summary>The text between the double quotes, with the language's escape sequences replaced.</summary>
    private protected abstract string Unescape(string quotedText);

    public IReadOnlyCollection<FlatExpressionToken> GetIdentifierAndLiteralList(string expression, IReadOnlyDictionary<string, Type> context)
    {
        var root = string.IsNullOrWhiteSpace(expression) ? null : GetExpressionRoot(expression);
        var tokens = new List<FlatExpressionToken>();
        if (root == null)
        {
            return tokens;
        }

        foreach (var node in root.DescendantNodesAndSelf())
        {
            GenericFlatExpressionToken token = null;
            if (IsIdentifierReference(node))
            {
                token = CreateToken(node, TokenType.IdentifierReference, node.ToString().Trim(), GetContextType(context, node.ToString().Trim()));
            }
            else if (IsObjectCreation(node, out var typeName, out var arguments))
            {
                token = CreateToken(node, TokenType.ObjectCreation, typeName, null);
                token.SetArgumentExpressions(arguments);
            }
            else if (IsLiteral(node, out var value))
            {
                token = CreateToken(node, TokenType.LiteralUsage, node.ToString().Trim(), value?.GetType());
            }

            if (token != null)
            {
                token.DepthLevel = node == root ? 0 : node.Ancestors().TakeWhile(ancestor => ancestor != root).Count() + 1;
                tokens.Add(token);
            }
        }

        return tokens;
    }

    public IReadOnlyCollection<FlatExpressionToken> GetCollectionInitializersList(string expression)
    {
        var root = string.IsNullOrWhiteSpace(expression) ? null : GetExpressionRoot(expression);
        var elements = root == null ? null : GetInitializerElements(root);
        return elements?.Select(element => (FlatExpressionToken)CreateToken(element, GetElementType(element, out var value), element.ToString().Trim(), value?.GetType()))
                       .ToList() ?? new List<FlatExpressionToken>();

        TokenType GetElementType(SyntaxNode element, out object value)
        {
            value = null;
            return IsLiteral(element, out value) ? TokenType.LiteralUsage
                : IsIdentifierReference(element) ? TokenType.IdentifierReference
                : IsObjectCreation(element, out _, out _) ? TokenType.ObjectCreation
                : TokenType.Expression;
        }
    }

    public IReadOnlyCollection<string> GetUniqueIdentifiers(string expression)
    {
        return GetIdentifierReferences(expression).Select(node => node.ToString().Trim())
                                                  .Distinct(IdentifierComparer)
                                                  .ToList();
    }

    public string GetExpressionWithReplacedIdentifiers(string expression, string oldIdentifier, string newIdentifier)
    {
        var result = expression;
        // From the last occurrence to the first, so that the earlier spans keep their positions.
        foreach (var node in GetIdentifierReferences(expression).Where(node => IdentifierComparer.Equals(node.ToString().Trim(), oldIdentifier))
                                                                .OrderByDescending(node => node.Span.Start))
        {
            result = result.Remove(node.Span.Start - PrefixLength, node.Span.Length).Insert(node.Span.Start - PrefixLength, newIdentifier);
        }

        return result;
    }

    public IEnumerable<string> GetMethodNameAndArgumentsList(string expression)
    {
        var root = string.IsNullOrWhiteSpace(expression) ? null : GetExpressionRoot(expression);
        if (root == null || !IsInvocation(root, out var methodName, out var arguments))
        {
            return Enumerable.Empty<string>();
        }

        return new[] { methodName }.Concat(arguments).ToList();
    }

    public string UnescapeStringLiteral(string literal)
    {
        if (literal == null || literal.Length < 2 || literal[0] != '"' || literal[literal.Length - 1] != '"')
        {
            return literal;
        }

        return Unescape(literal.Substring(1, literal.Length - 2));
    }

    public string GetAsObjectCreationExpression(string objectName, IEnumerable<KeyValuePair<string, object>> arguments)
    {
        var values = (arguments ?? Enumerable.Empty<KeyValuePair<string, object>>()).Select(argument => argument.Value switch
        {
            null => NullLiteral,
            string text => EscapeStringLiteral(text),
            var value => FormatPrimitive(value) ?? value.ToString(),
        }).ToList();

        return values.Count == 0
            ? $"{NewKeyword} {objectName}()"
            : $"{NewKeyword} {objectName}( {string.Join(" , ", values)} )";
    }

    public bool TryGetStringLiteral(string expression, out string literal)
    {
        literal = null;
        var root = string.IsNullOrWhiteSpace(expression) ? null : GetExpressionRoot(expression);
        return root != null && IsStringLiteral(root, out literal);
    }

    private IEnumerable<SyntaxNode> GetIdentifierReferences(string expression)
    {
        var root = string.IsNullOrWhiteSpace(expression) ? null : GetExpressionRoot(expression);
        return root?.DescendantNodesAndSelf().Where(IsIdentifierReference) ?? Enumerable.Empty<SyntaxNode>();
    }

    private Type GetContextType(IReadOnlyDictionary<string, Type> context, string name)
    {
        return context?.FirstOrDefault(variable => IdentifierComparer.Equals(variable.Key, name)).Value;
    }

    private GenericFlatExpressionToken CreateToken(SyntaxNode node, TokenType type, string text, Type expressionType)
    {
        var token = new GenericFlatExpressionToken
        {
            Type = type,
            StringRepresentation = text,
            ExpressionType = expressionType
        };
        token.SetStartPos(node.Span.Start - PrefixLength);
        token.SetEndPos(node.Span.End - PrefixLength);
        return token;
    }
}
