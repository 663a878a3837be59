using System.Linq;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using Xunit;

namespace Enterprise.Tests.P439
{
    /// <summary>
    /// The text composer of the business expression editor: text with &lt;[expression]&gt; placeholders is kept as a
    /// string.Format call, which reads back to the same text (the composer's preview and its expanded values).
    /// </summary>
    public class A2_TextComposerTests
    {
        private static readonly TextComposerExpressionParser Parser = new TextComposerExpressionParser(new CSharpExpressionTokenizer());

        [Fact]
        public void Text_with_expressions_becomes_a_format_call_that_reads_back_to_the_same_text()
        {
            var expression = Parser.ToComposerExpression("Total for <[customer.Name]>: <[total]> {EUR}");

            Assert.StartsWith("string.Format(", expression);
            Assert.EndsWith(", customer.Name, total)", expression);
            Assert.Contains("{0}: {1} {{EUR}}", expression);
            Assert.Equal("Total for <[customer.Name]>: <[total]> {EUR}", Parser.ToStringWithPlaceholders(expression));

            var tokens = Parser.Parse(expression).ToArray();
            Assert.Equal("SimpleText Expression SimpleText Expression SimpleText", string.Join(" ", tokens.Select(t => t.Type)));
            Assert.Equal("total", tokens[3].RawString);
        }

        [Fact]
        public void Plain_text_stays_text_unless_asked_for_an_expression_and_no_format_call_gives_no_parts()
        {
            Assert.Equal("Plain text", Parser.ToComposerExpression("Plain text"));
            Assert.StartsWith("string.Format(", Parser.ToComposerExpression("Plain text", forceOutputAsExpression: true));
            Assert.Null(Parser.ToComposerExpression(""));

            Assert.Empty(Parser.Parse("customer.Name.ToUpper()"));
            Assert.Equal("Due {3}", Parser.ToStringWithPlaceholders("string.Format(\"Due {3}\", total)"));
        }

        [Fact]
        public void Split_text_gives_each_part_its_offsets_in_the_text()
        {
            var parts = TextComposerExpressionParser.SplitByExpressionPlaceholderValue("Hi <[name]>!").ToArray();

            Assert.Equal(new[] { ("Hi ", 0, 2), ("name", 3, 10), ("!", 11, 11) },
                parts.Select(p => (p.RawString, p.StartOffset, p.EndOffset)));
            Assert.Equal(TextComposerTokenType.Expression, parts[1].Type);
        }
    }
}
