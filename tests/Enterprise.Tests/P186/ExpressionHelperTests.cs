using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.ExpressionTokens;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Utilities;
using Xunit;

namespace Enterprise.Tests.P186
{
    public class ExpressionHelperTests
    {
        private static readonly IReadOnlyList<KeyValuePair<string, string>> XmlPathArguments =
            new[] { new KeyValuePair<string, string>("xmlString", "xmlString"), new KeyValuePair<string, string>("fromString", "fromString") };

        private static FlatExpressionToken Token(TokenType type, string text, int depth) =>
            new GenericFlatExpressionToken { Type = type, StringRepresentation = text, DepthLevel = depth };

        private static FlatExpressionToken Constructor(string name) => Token(TokenType.IdentifierName, name, 1);

        private static FlatExpressionToken Value(string text) => Token(TokenType.LiteralUsage, text, 3);

        private static FlatExpressionToken Name(string text) => Token(TokenType.IdentifierReference, text, 4);

        [Fact]
        public void Constructor_arguments_are_matched_by_position_then_by_name()
        {
            var arguments = TokenizedExpressionHelper.TryGetConstructorExpressionArguments(
                new[] { Constructor("XmlPath"), Value("\"a\""), Name("fromString"), Value("true") }, "XmlPath", XmlPathArguments, out var warning);

            Assert.Null(warning);
            Assert.Equal(new[] { ("xmlString", "\"a\""), ("fromString", "true") }, arguments.Select(a => (a.Key, a.Value.StringRepresentation)));
        }

        private static string Text(string kind, string key, params object[] args) => string.Format(
            new System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources." + kind, typeof(TokenizedExpressionHelper).Assembly).GetString(key), args);

        [Fact]
        public void Constructor_arguments_of_another_constructor_out_of_order_too_many_or_unknown_are_warned_about()
        {
            Assert.Null(TokenizedExpressionHelper.TryGetConstructorExpressionArguments(new[] { Constructor("Other") }, "XmlPath", XmlPathArguments, out var warning));
            Assert.Equal(Text("ExceptionMessages", "ExpressionTokenizer_MismatchedConstructorIdentifier", "XmlPath", "Other"), warning);

            Assert.Null(TokenizedExpressionHelper.TryGetConstructorExpressionArguments(
                new[] { Constructor("XmlPath"), Name("fromString"), Value("true"), Value("\"a\"") }, "XmlPath", XmlPathArguments, out warning));
            Assert.Equal(Text("ExceptionMessages", "ExpressionTokenizer_OutOfPositionNamedArguments"), warning);

            var gathered = TokenizedExpressionHelper.TryGetConstructorExpressionArguments(
                new[] { Constructor("XmlPath"), Value("1"), Value("2"), Value("3") }, "XmlPath", XmlPathArguments, out warning);
            Assert.Equal(Text("ExceptionMessages", "ExpressionTokenizer_TooManyArgumentsInConstructor"), warning);
            Assert.Equal(2, gathered.Count());

            gathered = TokenizedExpressionHelper.TryGetConstructorExpressionArguments(
                new[] { Constructor("XmlPath"), Name("fromStrng"), Value("true") }, "XmlPath", XmlPathArguments, out warning);
            Assert.Equal(Text("ExceptionMessages", "ExpressionTokenizer_UnrecognizedArgument", "fromStrng"), warning);
            Assert.Empty(gathered);
        }

        [Fact]
        public void Operators_tell_whether_they_take_a_right_operand_and_have_localized_descriptions()
        {
            var leftOnly = Enum.GetValues<Operator>().Where(op => op.IsLeftOnly()).ToArray();

            Assert.Equal(new[] { Operator.IsEmpty, Operator.IsNotEmpty, Operator.IsTrue, Operator.IsFalse, Operator.IsNumeric, Operator.IsNotNumeric,
                Operator.IsArray, Operator.IsDateTime, Operator.IsDictionary, Operator.IsNumericValue, Operator.IsNumber, Operator.IsString }, leftOnly);
            // A blank row (EmptyString) has neither operand rule.
            Assert.All(Enum.GetValues<Operator>().Where(op => op != Operator.EmptyString), op => Assert.NotEqual(op.IsLeftOnly(), TokenizedExpressionHelper.RightOperandIsRequired(op)));
            Assert.False(Operator.EmptyString.IsLeftOnly() || TokenizedExpressionHelper.RightOperandIsRequired(Operator.EmptyString));
            Assert.False(((Operator)99).IsLeftOnly());
            Assert.Equal(Text("strings", "ConditionBuilderGreaterThanOrEqual"), typeof(Operator).GetField(nameof(Operator.GreaterThanOrEqual)).GetCustomAttribute<DescriptionAttribute>().Description);
            Assert.Equal(Text("strings", "ConditionBuilderOr"), typeof(LogicalOperator).GetField(nameof(LogicalOperator.Or)).GetCustomAttribute<DescriptionAttribute>().Description);
        }

        [Fact]
        public void Generic_types_are_matched_to_their_definitions_through_the_type_base_types_and_interfaces()
        {
            Assert.True(typeof(IEnumerable<>).TryGetConstructedGenericTypeFor(typeof(List<int>), out var constructed));
            Assert.Equal(typeof(IEnumerable<int>), constructed);
            Assert.True(typeof(Collection<>).TryGetConstructedGenericTypeFor(typeof(ObservableCollection<string>), out constructed));
            Assert.Equal(typeof(Collection<string>), constructed);
            Assert.True(typeof(IList<int>).TryGetConstructedGenericTypeFor(typeof(List<int>), out constructed));
            Assert.Equal(typeof(IList<int>), constructed);
            Assert.False(typeof(IDictionary<,>).TryGetConstructedGenericTypeFor(typeof(List<int>), out constructed));

            Assert.Equal(typeof(List<>), typeof(IEnumerable<int>).GetDefaultImplementationIfInterface());
            Assert.Equal(typeof(Dictionary<,>), typeof(IDictionary<string, int>).GetDefaultImplementationIfInterface());
            Assert.Equal(typeof(HashSet<int>), typeof(HashSet<int>).GetDefaultImplementationIfInterface());
            Assert.Null(typeof(int).GetDefaultImplementationIfInterface());
            Assert.Equal("System.Collections.Generic.List", typeof(List<int>).GetNameWithoutGenericArity());
        }
    }
}
