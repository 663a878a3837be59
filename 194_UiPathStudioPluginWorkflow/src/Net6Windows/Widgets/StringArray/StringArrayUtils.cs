/*
 * Splits the text of a C# or Visual Basic array expression into one string per element, using
 * Roslyn syntax trees. Each parser parses the text and gathers its syntax nodes. It accepts the
 * text only when there is exactly one array creation, one rank specifier and one initializer, then
 * maps each child of that initializer to a string. A literal gives its token value, so quoted text
 * loses its quotes; an object creation gives the source text of its first argument; anything else
 * gives its own source text. Any exception while parsing or mapping makes TryParse return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.StringArray
{
    // Inside the namespace, so that they win over the plug-in's own CodeAnalysis, CSharp and VisualBasic namespaces.
    using CodeAnalysis = global::Microsoft.CodeAnalysis;
    using CSharp = global::Microsoft.CodeAnalysis.CSharp;
    using CSharpSyntax = global::Microsoft.CodeAnalysis.CSharp.Syntax;
    using VisualBasic = global::Microsoft.CodeAnalysis.VisualBasic;
    using VisualBasicSyntax = global::Microsoft.CodeAnalysis.VisualBasic.Syntax;

    internal abstract class ArrayExpressionParser
    {
        /// <summary>
        /// Returns true with one string per element on success, and false with a null array
        /// otherwise; elements can themselves be null, as for a null literal.
        /// </summary>
        public abstract bool TryParse(string expression, out string[] array);
    }

    internal sealed class CSharpArrayExpressionParser : ArrayExpressionParser
    {
        public override bool TryParse(string expression, out string[] array)
        {
            bool IsArray(IEnumerable<CodeAnalysis.SyntaxNode> tokens)
            {
                // Requiring exactly one of each rejects a nested or second array, an implicit
                // new[] creation with no rank specifier, and new string[2] with no initializer.
                return tokens.Count(node => node.RawKind == (int)CSharp.SyntaxKind.ArrayCreationExpression) == 1 &&
                       tokens.Count(node => node.RawKind == (int)CSharp.SyntaxKind.ArrayRankSpecifier) == 1 &&
                       tokens.Count(node => node.RawKind == (int)CSharp.SyntaxKind.ArrayInitializerExpression) == 1;
            }

            array = null;
            if (string.IsNullOrEmpty(expression))
            {
                return false;
            }

            try
            {
                var tokens = GetRawRoslynSyntaxNodes(expression).ToList();
                if (IsArray(tokens))
                {
                    // For new string[] { "a", x } this yields a and x: the literal's value without
                    // quotes and the identifier's source text.
                    array = tokens.Where(t => t.RawKind == (int)CSharp.SyntaxKind.ArrayInitializerExpression)
                        .First()
                        .ChildNodes()?.Select(node => node switch
                        {
                            CSharpSyntax.ObjectCreationExpressionSyntax { ArgumentList: { } alst } => alst.Arguments.First().ToString(),
                            CSharpSyntax.LiteralExpressionSyntax { Token: { } tlst } => tlst.Value?.ToString(),
                            _ => node.ToString()
                        })?.ToArray();
                    return true;
                }
            }
            #pragma warning disable CA1031
            catch (Exception)
            #pragma warning restore CA1031
            {
                // ignored
            }

            return false;
        }

        private static IEnumerable<CodeAnalysis.SyntaxNode> GetRawRoslynSyntaxNodes(string expression)
        {
            try
            {
                // Parses the text as a whole compilation unit; parse errors do not throw, so the
                // node-kind counts decide whether the text is accepted.
                return ((CSharp.CSharpSyntaxTree)CSharp.CSharpSyntaxTree.ParseText(expression)).GetCompilationUnitRoot().DescendantNodes();
            }
            catch (Exception)
            {
                return Enumerable.Empty<CodeAnalysis.SyntaxNode>();
            }
        }
    }

    internal sealed class VisualBasicArrayExpressionParser : ArrayExpressionParser
    {
        /// <summary>
        /// Prefix that makes the expression the initializer of a declaration, so it is parsed as a
        /// value.
        /// </summary>
        private const string TempVarInit = "Dim _temp=";

        public override bool TryParse(string expression, out string[] result)
        {
            bool IsArray(IEnumerable<CodeAnalysis.SyntaxNode> tokens)
            {
                // Same rule as the C# parser, with the collection initializer in place of the
                // array initializer; a bare {"a", "b"} has no array creation and is rejected.
                return tokens.Count(node => node.RawKind == (int)VisualBasic.SyntaxKind.ArrayCreationExpression) == 1 &&
                       tokens.Count(node => node.RawKind == (int)VisualBasic.SyntaxKind.ArrayRankSpecifier) == 1 &&
                       tokens.Count(node => node.RawKind == (int)VisualBasic.SyntaxKind.CollectionInitializer) == 1;
            }

            result = null;
            if (string.IsNullOrEmpty(expression))
            {
                return false;
            }

            try
            {
                var tokens = GetRawRoslynSyntaxNodes(expression)?.ToList();
                // Null when the parsed text has no equals-value node to start from.
                if (tokens == null)
                {
                    return false;
                }

                if (IsArray(tokens))
                {
                    result = tokens.Where(t => t.RawKind == (int)VisualBasic.SyntaxKind.CollectionInitializer)
                        .Cast<VisualBasicSyntax.CollectionInitializerSyntax>()
                        .First()
                        .ChildNodes()
                        .Select(node =>
                            node switch
                            {
                                VisualBasicSyntax.ObjectCreationExpressionSyntax ocr => ocr.ArgumentList.Arguments.First().ToString(),
                                VisualBasicSyntax.LiteralExpressionSyntax ler => ler.Token.Value?.ToString(),
                                _ => node.ToString()
                            }).ToArray();
                    return true;
                }
            }
            #pragma warning disable CA1031
            catch (Exception)
            #pragma warning restore CA1031
            {
                // ignored
            }

            return false;
        }

        private static IEnumerable<CodeAnalysis.SyntaxNode> GetRawRoslynSyntaxNodes(string expression)
        {
            try
            {
                // Starts at the value after the prefix's equals sign, including that node itself
                // and any nodes inside trivia.
                return GetFirstEquality(expression)?.Value.DescendantNodesAndSelf(descendIntoTrivia: true);
            }
            catch (Exception)
            {
                return Enumerable.Empty<CodeAnalysis.SyntaxNode>();
            }
        }

        private static VisualBasicSyntax.EqualsValueSyntax GetFirstEquality(string expression)
        {
            var temp = string.Concat(TempVarInit, expression);
            // Script kind lets the Dim statement stand at the top level of the parsed text.
            var opt = new VisualBasic.VisualBasicParseOptions(VisualBasic.LanguageVersion.VisualBasic14, CodeAnalysis.DocumentationMode.Parse, CodeAnalysis.SourceCodeKind.Script);
            var root = ((VisualBasic.VisualBasicSyntaxTree)VisualBasic.VisualBasicSyntaxTree.ParseText(temp, opt)).GetCompilationUnitRoot();
            // The first equals-value node belongs to the prefix's declaration, and its Value is
            // the expression.
            return root == null ? null : root.DescendantNodes().OfType<VisualBasicSyntax.EqualsValueSyntax>().FirstOrDefault();
        }
    }
}
