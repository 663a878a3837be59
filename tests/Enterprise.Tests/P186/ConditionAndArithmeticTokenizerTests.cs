using System;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CSharp;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.VisualBasic;
using Xunit;

namespace Enterprise.Tests.P186
{
    public class ConditionAndArithmeticTokenizerTests
    {
        private const string InvalidExpression = "The expression is not a valid arithmetic expression.";

        [Fact]
        public void A_CSharp_condition_is_split_into_conditions_joined_by_one_operator()
        {
            var conditions = new CSharpConditionTokenizer().Parse("count > 1 && string.IsNullOrEmpty(name) == false && (flag) && text.StartsWith(\"a\")");

            Assert.Equal(LogicalOperator.And, conditions.Operator);
            Assert.Equal(new[]
            {
                new ConditionNode("count", "1", Operator.GreaterThan),
                new ConditionNode("name", "false", Operator.IsNotEmpty),
                new ConditionNode("flag", null, Operator.IsTrue),
                new ConditionNode("text", "\"a\"", Operator.StartsWith),
            }, conditions);
            Assert.Throws<InvalidOperationException>(() => new CSharpConditionTokenizer().Parse("a || b && c"));
            Assert.Throws<ArgumentException>(() => new CSharpConditionTokenizer().Parse("a + b"));
        }

        [Fact]
        public void A_VB_condition_is_split_into_conditions_joined_by_one_operator()
        {
            var conditions = new VisualBasicConditionTokenizer().Parse("count <> 1 Or x.IsNumeric() = False Or False = done");

            Assert.Equal(LogicalOperator.Or, conditions.Operator);
            Assert.Equal(new[]
            {
                new ConditionNode("count", "1", Operator.NotEquals),
                new ConditionNode("x", "False", Operator.IsNotNumeric),
                new ConditionNode("False", "done", Operator.Equals),
            }, conditions);
            Assert.Throws<InvalidOperationException>(() => new VisualBasicConditionTokenizer().Parse("a And b Or c"));
            Assert.Throws<ArgumentException>(() => new VisualBasicConditionTokenizer().Parse("Not a"));
        }

        [Fact]
        public void Conditions_written_by_a_tokenizer_parse_back_to_the_same_conditions()
        {
            var operators = Enum.GetValues<Operator>();
            foreach (IConditionTokenizer tokenizer in new IConditionTokenizer[] { new CSharpConditionTokenizer(), new VisualBasicConditionTokenizer() })
            {
                // The blank row and the type tests are the condition builder's; the tokenizers write the comparisons.
                foreach (var op in operators.Where(op => op != Operator.IsTrue && op != Operator.IsFalse && op <= Operator.IsNotNumeric))
                {
                    var expression = tokenizer.GetExpression("value", "other", op);
                    var parsed = Assert.Single(tokenizer.Parse(expression));

                    Assert.Equal(op, parsed.Operator);
                    Assert.Equal("value", parsed.Left);
                }

                var joined = tokenizer.GetExpression("a", null, Operator.IsTrue) + " " + tokenizer.GetExpression(LogicalOperator.Or) + " " + tokenizer.GetExpression("b", null, Operator.IsFalse);
                Assert.Equal(new[] { Operator.IsTrue, Operator.IsFalse }, tokenizer.Parse(joined).Select(c => c.Operator));
                Assert.Null(tokenizer.GetExpression("", "x", Operator.Equals));
                Assert.Null(tokenizer.GetExpression("a", null, Operator.Contains));
                Assert.Throws<ArgumentException>(() => tokenizer.GetExpression((LogicalOperator?)null));
            }
        }

        [Fact]
        public void A_CSharp_arithmetic_expression_becomes_display_tokens()
        {
            var result = new CSharpArithmeticTokenizer().ParseForPreview("(a + 2) * items.Count % -b");

            Assert.True(result.IsValid);
            Assert.Null(result.ErrorMesages);
            Assert.Equal(new[] { "( ", "a", " + ", "2", " )", " * ", "items.Count", " % ", "-", "b" }, result.Tokens.Select(t => t.Value));
            Assert.Equal(new[] { ArithmeticTokenType.Parenthesis, ArithmeticTokenType.Placeholder, ArithmeticTokenType.Operator, ArithmeticTokenType.Literal },
                         result.Tokens.Take(4).Select(t => t.Type));
        }

        [Fact]
        public void A_VB_arithmetic_expression_becomes_display_tokens()
        {
            var result = new VisualBasicArithmeticTokenizer().Parse("a Mod 2 ^ Max(b, c) \\ 3");

            Assert.True(result.IsValid);
            Assert.Equal(new[] { "a", " MOD ", "2", " ^ ", "Max(b, c)", " \\ ", "3" }, result.Tokens.Select(t => t.Value));
        }

        [Fact]
        public void Arithmetic_tokenizers_refuse_syntax_errors_other_operators_and_for_a_preview_a_lone_operand()
        {
            IArithmeticTokenizer[] tokenizers = { new CSharpArithmeticTokenizer(), new VisualBasicArithmeticTokenizer() };
            foreach (var tokenizer in tokenizers)
            {
                var syntaxError = tokenizer.Parse("a +");
                Assert.False(syntaxError.IsValid);
                Assert.Null(syntaxError.Tokens);
                Assert.NotEmpty(syntaxError.ErrorMesages);

                Assert.Equal(new[] { InvalidExpression }, tokenizer.Parse("a > b").ErrorMesages);
                Assert.True(tokenizer.Parse("a").IsValid);
                Assert.Equal(new[] { InvalidExpression }, tokenizer.ParseForPreview("a").ErrorMesages);

                var empty = tokenizer.Parse("");
                Assert.True(empty.IsValid);
                Assert.Null(empty.Tokens);
            }

            Assert.False(new VisualBasicArithmeticTokenizer().Parse("New List(Of Integer) From {1}").IsValid);
        }
    }
}
