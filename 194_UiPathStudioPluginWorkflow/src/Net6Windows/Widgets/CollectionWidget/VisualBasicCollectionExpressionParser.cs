/*
 * Converts between a Visual Basic collection creation expression and the list of its element
 * expression texts. TryParse tokenizes with Roslyn, requires an array or list creation with a
 * collection initializer, and returns the text of each child of the first initializer, reducing
 * InArgument creations to their first argument. GetCollectionExpression builds the reverse text:
 * for string[] and values a and b it returns new System.String() { a,b }, and for a generic
 * enumerable it uses a From initializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public class VisualBasicCollectionExpressionParser : ICollectionExpressionParser
    {
        public bool TryParse(string expression, out IEnumerable<string> tokens)
        {
            tokens = new List<string>();
            // Null or empty input succeeds with no tokens.
            if (string.IsNullOrEmpty(expression))
            {
                return true;
            }

            try
            {
                var rawRoslynSyntaxNodes = VisualBasicExpressionTokenizer.GetRawRoslynSyntaxNodes(expression).ToList();

                if (!VisualBasicSyntaxHelpers.IsArray(rawRoslynSyntaxNodes) && !VisualBasicSyntaxHelpers.IsList(rawRoslynSyntaxNodes))
                {
                    // Any other kind of expression fails, and tokens stays the empty list assigned
                    // above.
                    return false;
                }
                if (!rawRoslynSyntaxNodes.Any(t => t.RawKind == (int)SyntaxKind.CollectionInitializer))
                {
                    return false;
                }

                var filteredValues = FilterTokenIntialization(rawRoslynSyntaxNodes);
                tokens = filteredValues.Select(node => GetStringValue(node)).ToList();

                return true;
            }
            catch (Exception)
            {

            }

            // Reached after any exception while tokenizing or reading nodes; tokens still holds
            // the empty list from the start.
            return false;
        }

        public string GetCollectionExpression(Type type, IEnumerable<string> values)
        {
            if (type.IsArray)
            {
                return $"new {GetDefault(type.GetElementType())}() {{ {string.Join(",", values)} }}";
            }
            // Types for which a constructed IEnumerable<> is found get Visual Basic's From
            // initializer with the values joined by commas.
            if (typeof(IEnumerable<>).TryGetConstructedGenericTypeFor(type, out _))
            {
                return $"new {GetDefault(type)} From {{ {string.Join(",", values)} }}";
            }

            // Any other type gets a bare creation, and the values are ignored.
            return "new " + GetDefault(type);
        }

        private static string GetStringValue(SyntaxNode node)
        {
            // Only object creations whose text mentions InArgument are reduced to their first
            // argument, e.g. New InArgument(Of String)("x") gives "x".
            if (node is Microsoft.CodeAnalysis.VisualBasic.Syntax.ObjectCreationExpressionSyntax objectCreationExpressionSyntax
                                    && node.ToString().Contains("InArgument"))
            {
                return objectCreationExpressionSyntax.ArgumentList.Arguments.First().ToString();
            }
            // Literals, Nothing included, and every other item keep their text as written.
            return node.ToString();
        }

        private static string GetDefault(Type type)
        {
            // Generic types are written in Visual Basic form recursively, e.g. two type arguments
            // give Name(Of A, B); an interface is first mapped to its default implementation.
            if (type.IsGenericType)
            {
                var nameWithoutGeneric = type.GetDefaultImplementationIfInterface().GetNameWithoutGenericArity();
                var innerTypes = string.Join(", ", type.GetGenericArguments().Select(GetDefault));
                return nameWithoutGeneric + "(Of " + innerTypes + ")";
            }
            // Non-generic types are written by their full name.
            return type.FullName;
        }

        private static IEnumerable<SyntaxNode> FilterTokenIntialization(List<SyntaxNode> tokens)
        {
            // Only the first collection initializer in the node list is used, and its direct child
            // nodes are taken as the elements.
            return tokens
                .Where(t => t.RawKind == (int)SyntaxKind.CollectionInitializer)
                .Cast<Microsoft.CodeAnalysis.VisualBasic.Syntax.CollectionInitializerSyntax>()
                .First()
                .ChildNodes();
        }
    }
}
