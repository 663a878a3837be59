using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Expressions;
using Xunit;

namespace Enterprise.Tests.P186
{
    public class ExpressionTokenizerTests
    {
        private static readonly ExpressionAnalyzerFactory Factory = new ExpressionAnalyzerFactory();

        [Fact]
        public void A_CSharp_expression_gives_its_object_creations_identifier_references_and_literals_in_source_order()
        {
            const string expression = "new XmlPath(path, fromString: true) + name.Length + 5";
            var context = new Dictionary<string, Type> { ["path"] = typeof(string), ["name"] = typeof(string) };

            var tokens = Factory.GetIExpressionAnalyzer(ExpressionLanguage.CSharp).GetIdentifierAndLiteralList(expression, context).ToArray();

            Assert.Equal(new[] { TokenType.ObjectCreation, TokenType.IdentifierReference, TokenType.LiteralUsage, TokenType.IdentifierReference, TokenType.LiteralUsage },
                         tokens.Select(t => t.Type));
            Assert.Equal(new[] { "XmlPath", "path", "true", "name", "5" }, tokens.Select(t => t.StringRepresentation));
            Assert.Equal(new[] { "path", "true" }, tokens[0].ArgumentExpressions);
            Assert.Equal(new[] { typeof(string), typeof(bool), typeof(string), typeof(int) }, tokens.Skip(1).Select(t => t.ExpressionType));
            Assert.Equal(new[] { 2, 5, 5, 3, 1 }, tokens.Select(t => t.DepthLevel));
            Assert.All(tokens.Skip(1), t => Assert.Equal(t.StringRepresentation, expression.Substring(t.StartPos, t.EndPos - t.StartPos)));
        }

        [Fact]
        public void A_VB_expression_matches_its_context_ignoring_case_and_an_empty_one_gives_no_tokens()
        {
            var tokenizer = Factory.GetIExpressionAnalyzer("VB");

            var tokens = tokenizer.GetIdentifierAndLiteralList("MyVar + other.Count", new Dictionary<string, Type> { ["myvar"] = typeof(int) }).ToArray();

            Assert.Equal(new[] { "MyVar", "other" }, tokens.Select(t => t.StringRepresentation));
            Assert.Equal(new[] { typeof(int), null }, tokens.Select(t => t.ExpressionType));
            Assert.Empty(tokenizer.GetIdentifierAndLiteralList(" ", null));
            Assert.Throws<NotImplementedException>(() => Factory.GetIExpressionAnalyzer("Python"));
        }

        [Fact]
        public void The_analyzer_expression_service_maps_tokens_to_their_type_names()
        {
            var tokens = new AnalyzerExpressionService().GetIdentifierAndLiteralList("count + \"x\"", "C#").ToArray();

            Assert.Equal(new[] { ("IdentifierReference", "count", (Type)null), ("LiteralUsage", "\"x\"", typeof(string)) },
                         tokens.Select(t => (t.TokenType, t.StringRepresentation, t.ExpressionType)));
        }

        [Fact]
        public void Calls_string_literals_and_object_creations_are_read_and_written_in_each_language()
        {
            var csharp = new CSharpExpressionTokenizer();
            var vb = new VisualBasicExpressionTokenizer();

            Assert.Equal(new[] { "string.Format", "\"{0} items\"", "count" }, csharp.GetMethodNameAndArgumentsList("string.Format(\"{0} items\", count)"));
            Assert.Equal(new[] { "String.Format", "\"{0}\"", "x" }, vb.GetMethodNameAndArgumentsList("String.Format(\"{0}\", x)"));
            Assert.Empty(csharp.GetMethodNameAndArgumentsList("a + b"));

            Assert.Equal("\"say \\\"hi\\\"\\n\"", csharp.EscapeStringLiteral("say \"hi\"\n"));
            Assert.Equal("say \"hi\"\n", csharp.UnescapeStringLiteral(csharp.EscapeStringLiteral("say \"hi\"\n")));
            Assert.Equal("\"say \"\"hi\"\"\"", vb.EscapeStringLiteral("say \"hi\""));
            Assert.Equal("say \"hi\"", vb.UnescapeStringLiteral("\"say \"\"hi\"\"\""));
            Assert.Equal("API integration", csharp.UnescapeStringLiteral("API integration"));

            var arguments = new[] { new KeyValuePair<string, object>("xmlString", "MyXml"), new("fromString", true), new("other", null) };
            Assert.Equal("new XmlPath( \"MyXml\" , true , null )", csharp.GetAsObjectCreationExpression("XmlPath", arguments));
            Assert.Equal("New XmlPath( \"MyXml\" , True , Nothing )", vb.GetAsObjectCreationExpression("XmlPath", arguments));

            Assert.True(csharp.TryGetStringLiteral("\"a\\tb\"", out var literal));
            Assert.Equal("a\tb", literal);
            Assert.False(vb.TryGetStringLiteral("a & \"b\"", out literal));
            Assert.Null(literal);
        }

        [Fact]
        public void Identifiers_are_listed_and_renamed_but_member_names_are_left_alone()
        {
            var csharp = new CSharpExpressionTokenizer();
            var vb = new VisualBasicExpressionTokenizer();

            Assert.Equal(new[] { "count", "obj", "Count" }, csharp.GetUniqueIdentifiers("count + obj.count + Count + count"));
            Assert.Equal(new[] { "count", "obj" }, vb.GetUniqueIdentifiers("count + obj.count + Count"));
            Assert.Equal("total + obj.count + Count", csharp.GetExpressionWithReplacedIdentifiers("count + obj.count + Count", "count", "total"));
            Assert.Equal("total + obj.count + total", vb.GetExpressionWithReplacedIdentifiers("count + obj.count + Count", "count", "total"));
        }

        [Fact]
        public void A_collection_initializer_gives_one_token_per_element()
        {
            var csharp = new CSharpExpressionTokenizer().GetCollectionInitializersList("new List<object> { \"a\", name, new X(), a + 1 }");
            var vb = new VisualBasicExpressionTokenizer().GetCollectionInitializersList("New String() {\"a\", name}");

            Assert.Equal(new[] { (TokenType.LiteralUsage, "\"a\""), (TokenType.IdentifierReference, "name"), (TokenType.ObjectCreation, "new X()"), (TokenType.Expression, "a + 1") },
                         csharp.Select(t => (t.Type, t.StringRepresentation)));
            Assert.Equal(new[] { "\"a\"", "name" }, vb.Select(t => t.StringRepresentation));
            Assert.Empty(new CSharpExpressionTokenizer().GetCollectionInitializersList("a + b"));
        }

        [Fact]
        public void The_raw_nodes_start_at_the_expression_so_collections_are_recognised()
        {
            Assert.True(CSharpSyntaxHelpers.IsArray(CSharpExpressionTokenizer.GetRawRoslynSyntaxNodes("new string[] { \"a\", \"b\" }")));
            Assert.True(CSharpSyntaxHelpers.IsList(CSharpExpressionTokenizer.GetRawRoslynSyntaxNodes("new List<string> { \"a\" }")));
            Assert.True(VisualBasicSyntaxHelpers.IsArray(VisualBasicExpressionTokenizer.GetRawRoslynSyntaxNodes("New String() {\"a\"}")));
            Assert.True(VisualBasicSyntaxHelpers.IsList(VisualBasicExpressionTokenizer.GetRawRoslynSyntaxNodes("New List(Of String) From {\"a\"}")));
            Assert.False(CSharpSyntaxHelpers.IsList(CSharpExpressionTokenizer.GetRawRoslynSyntaxNodes("a + b")));
        }
    }
}
