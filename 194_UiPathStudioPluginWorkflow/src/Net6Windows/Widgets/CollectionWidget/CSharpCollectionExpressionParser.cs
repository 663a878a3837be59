/*
 * Parses a C# collection-creation expression into the source text of each initializer item, and
 * builds such an expression from a type and item texts. TryParse tokenizes the expression with
 * Roslyn and requires array or list creation syntax with a collection initializer. It then takes
 * the children of the first initializer, reducing an InArgument creation to its first constructor
 * argument. GetCollectionExpression goes the other way, naming the type through GetDefault, which
 * recurses into generic arguments.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public class CSharpCollectionExpressionParser : ICollectionExpressionParser
    {
        public bool TryParse(string expression, out IEnumerable<string> tokens)
        {
            // Assigned before any return, so callers get a non-null, empty sequence even when the
            // result is false.
            tokens = new List<string>();

            // A null or empty expression counts as a valid empty collection: true with no tokens.
            if (String.IsNullOrEmpty(expression))
                return true;
            
            // Any exception from the tokenizer, the syntax helpers or the cast in
            // FilterTokenIntialization is swallowed and reported as false.
            try
            {
                var nodes = CSharpExpressionTokenizer.GetRawRoslynSyntaxNodes(expression).ToList();

                if (!CSharpSyntaxHelpers.IsArray(nodes) && !CSharpSyntaxHelpers.IsList(nodes))
                    return false;

                // Creation syntax without an initializer, such as "new List<int>()", is rejected
                // here.
                if (!nodes.Any(t => t.RawKind == (int)SyntaxKind.CollectionInitializerExpression))
                    return false;

                var initializers = FilterTokenIntialization(nodes);

                // Item strings are built here, so conversion failures are reported as false.
                tokens = initializers.Select(node => GetStringValue(node)).ToList();
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public string GetCollectionExpression(Type type, IEnumerable<string> values)
        {
            if (type.IsArray || 
                TypesExtensionMethods.TryGetConstructedGenericTypeFor(typeof(IEnumerable<>), type, out _))
            {
                var parens = type.IsArray ? "" : "()";
                // Items are joined with a bare comma. For int[] with values "1" and "2",
                // GetDefault gives "System.Int32[]" and no parentheses are added, so the result is
                // "new System.Int32[] { 1,2 }".
                return $"new {GetDefault(type)}{parens} {{ {string.Join(",", values)} }}";
            }
            
            // Any other type gets neither parentheses nor an initializer, only "new " followed by
            // the type name.
            return $"new {GetDefault(type)}";
        }

        private static string GetStringValue(SyntaxNode node)
        {
            // For example, `new InArgument<string>("a")` yields `"a"`. If the creation has no
            // arguments, First throws, and TryParse turns that into false.
            if (node is ObjectCreationExpressionSyntax objectCreation && node.ToString().Contains("InArgument"))
            {
                var arguments = objectCreation.ArgumentList.Arguments;
                return arguments.First().ToString();
            }
            // Literals and every other item keep their text as written (quotes, escapes,
            // suffixes), so the text can be written back as code.
            return node.ToString();
        }

        private static string GetDefault(Type type)
        {
            // The name comes from the default implementation of an interface, but the generic
            // arguments are read from the original type and named recursively.
            if (type.IsGenericType)
            {
                var actualImpl = type.GetDefaultImplementationIfInterface();
                var typeName = actualImpl.GetNameWithoutGenericArity();

                var arguments = type.GetGenericArguments().Select(GetDefault);
                var joinedArgs = string.Join(", ", arguments);

                return $"{typeName}<{joinedArgs}>";
            }

            return type.FullName;
        }

        /// <summary>
        /// Only the first collection initializer in the node list is used. TryParse has already
        /// checked that one exists, so First does not throw here.
        /// </summary>
        private static IEnumerable<SyntaxNode> FilterTokenIntialization(List<SyntaxNode> tokens)
        {
            return tokens.Where(t => t.RawKind == (int)SyntaxKind.CollectionInitializerExpression)
                     .Cast<InitializerExpressionSyntax>().First()
                     .ChildNodes();
        }
    }
}
