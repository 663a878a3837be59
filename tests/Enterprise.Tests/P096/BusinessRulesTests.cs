using System;
using System.Globalization;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.BusinessRules;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.BusinessRules.Data;
using UiPath.TorvaVio.BusinessRules.Expressions;
using UiPath.TorvaVio.BusinessRules.Rules;
using Xunit;

namespace Enterprise.Tests.P096
{
    public class BusinessRulesTests
    {
        private static Rule R(string name, RuleType type, string expression = null, LogicalOperator op = LogicalOperator.AND,
            ComparisonOperator comparison = ComparisonOperator.Equal, params string[] set) =>
            new Rule { Name = name, Type = type, Expression = expression, LogicalOperator = op, ComparisonOperator = comparison, SetValues = set };

        private static Field F(string id, FieldType type, params Rule[] rules) =>
            new Field { FieldId = id, FieldName = id, Type = type, RuleSet = rules.Length == 0 ? null : new RuleSet { Criticality = Criticality.Must, Rules = rules } };

        private static ResultsValue V(string value, string derived = null) =>
            new ResultsValue(value, value, new ResultsDataPoint[0], null,
                derived == null ? new ResultsDerivedField[0] : new[] { new ResultsDerivedField("Value", derived) }, 1, 1, false);

        private static ResultsDataPoint Point(string id, FieldType type, params ResultsValue[] values) =>
            new ResultsDataPoint(id, id, type, ResultsDataSource.Automatic, values, 0);

        // A table value: a header and a body data point; the body's values are the rows, their components the cells.
        private static ResultsDataPoint Table(string id, string column, params string[] cells)
        {
            var rows = cells.Select(c => new ResultsValue(null, null, new[] { Point(column, FieldType.Number, V(c, c)) }, null, new ResultsDerivedField[0], 1, 1, false)).ToArray();
            var table = new ResultsValue(null, null, new[] { Point(id + ".header", FieldType.Table), Point(id + ".body", FieldType.Table, rows) }, null, new ResultsDerivedField[0], 1, 1, false);
            return Point(id, FieldType.Table, table);
        }

        private static RuleSetResult[] Evaluate(Field[] fields, params ResultsDataPoint[] points)
        {
            var taxonomy = new DocumentTaxonomy { DocumentTypes = new[] { new DocumentType { DocumentTypeId = "invoice", Fields = fields } } };
            var result = new ExtractionResult { ResultsDocument = new ResultsDocument { DocumentTypeId = "invoice", Fields = points } };
            return new RulesExecutor(fields).Evaluate(new ExtractionResultDataContext(taxonomy, result)).ToArray();
        }

        [Fact]
        public void Table_columns_are_checked_row_by_row_and_expressions_read_other_fields_and_table_sums()
        {
            var items = F("items", FieldType.Table);
            items.Components = new[] { F("amount", FieldType.Number, R("under limit", RuleType.BooleanExpression, "limit", comparison: ComparisonOperator.LessThanOrEqual)) };
            var fields = new[]
            {
                F("limit", FieldType.Number),
                F("total", FieldType.Number, R("sum", RuleType.BooleanExpression, "items agg_add amount")),
                items
            };

            var results = Evaluate(fields, Point("limit", FieldType.Number, V("100", "100")), Point("total", FieldType.Number, V("150.00", "150")), Table("items", "amount", "40", "110"));

            var rows = results.Where(r => r.FieldId == "amount").ToArray();
            Assert.Equal(new int?[] { 0, 1 }, rows.Select(r => r.RowIndex));
            Assert.All(rows, r => Assert.Equal("items", r.TableFieldId));
            Assert.Equal(new[] { true, false }, rows.Select(r => r.IsValid));
            Assert.Equal("under limit", rows[1].FailedRules.Single().Name);
            Assert.True(results.Single(r => r.FieldId == "total").IsValid);
        }

        [Fact]
        public void Missing_values_pass_only_through_an_IsEmpty_rule_and_a_missing_table_fails_its_columns()
        {
            var table = F("lines", FieldType.Table);
            table.Components = new[] { F("qty", FieldType.Number, R("qty required", RuleType.Mandatory)) };
            var fields = new[]
            {
                F("orEmpty", FieldType.Text, R("empty", RuleType.IsEmpty, op: LogicalOperator.OR), R("digits", RuleType.Regex, "^[0-9]+$")),
                F("andEmpty", FieldType.Text, R("empty", RuleType.IsEmpty), R("required", RuleType.Mandatory)),
                F("onlyEmpty", FieldType.Text, R("empty", RuleType.IsEmpty)),
                F("required", FieldType.Text, R("required", RuleType.Mandatory), R("prefix", RuleType.StartsWith, "X")),
                // A single-value field keeps only its first extracted value.
                F("single", FieldType.Text, R("prefix", RuleType.StartsWith, "A")),
                table
            };

            var results = Evaluate(fields, Point("single", FieldType.Text, V("Ab"), V("Bb"))).ToDictionary(r => r.FieldId);

            Assert.True(results["orEmpty"].IsValid);
            Assert.Equal("digits", results["orEmpty"].FailedRules.Single().Name);
            Assert.False(results["andEmpty"].IsValid);
            Assert.True(results["onlyEmpty"].IsValid);
            Assert.False(results["required"].IsValid);
            Assert.Equal(new[] { "required", "prefix" }, results["required"].FailedRules.Select(r => r.Name));
            Assert.True(results["single"].IsValid);
            Assert.Equal("Ab", results["single"].Values.Single().Value.Value);
            Assert.False(results["qty"].IsValid);
            Assert.Null(results["qty"].RowIndex);
            Assert.Equal("lines", results["qty"].TableFieldId);
        }

        [Fact]
        public void Text_rules_check_the_value_as_configured()
        {
            var fields = new[]
            {
                F("code", FieldType.Text, R("five", RuleType.FixedLength, "5.0"), R("has dash", RuleType.Contains, "-"), R("ends", RuleType.EndsWith, "9")),
                F("mail", FieldType.Text, R("mail", RuleType.Email)),
                F("badMail", FieldType.Text, R("mail", RuleType.Email)),
                F("currency", FieldType.Text, R("set", RuleType.Set, set: new[] { "EUR", "USD" })),
                // The first rule's operator combines the set: a number that is no date passes under OR.
                F("amount", FieldType.Text, R("numeric", RuleType.Numeric, op: LogicalOperator.OR), R("date", RuleType.Date)),
                F("when", FieldType.Text, R("date", RuleType.Date)),
                F("mixed", FieldType.Text, R("numeric", RuleType.Numeric))
            };

            var results = Evaluate(fields,
                Point("code", FieldType.Text, V("AB-19")), Point("mail", FieldType.Text, V("anna@bücher.example")),
                Point("badMail", FieldType.Text, V("anna@example")), Point("currency", FieldType.Text, V("eur")),
                Point("amount", FieldType.Text, V("12.50")), Point("when", FieldType.Text, V("not a date")), Point("mixed", FieldType.Text, V("AB1"))).ToDictionary(r => r.FieldId);

            Assert.True(results["code"].IsValid);
            Assert.True(results["mail"].IsValid);
            Assert.False(results["badMail"].IsValid);
            Assert.False(results["currency"].IsValid);
            Assert.True(results["amount"].IsValid);
            Assert.False(results["when"].IsValid);
            Assert.False(results["mixed"].IsValid);
        }

        [Fact]
        public void Decimal_literals_of_rules_read_the_same_under_a_comma_culture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var evaluator = new MExpressionEvaluator(new ExtractionResultDataContext(new DocumentTaxonomy(), new ExtractionResult()));
                Assert.True(evaluator.BoolEvaluate(MExpression.Parse("2.5 * 2 = 5")));
                var fields = new[] { F("code", FieldType.Text, R("five", RuleType.FixedLength, "5.0")) };
                Assert.True(Evaluate(fields, Point("code", FieldType.Text, V("AB-19"))).Single().IsValid);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void A_bad_rule_configuration_is_reported_when_the_rules_run()
        {
            var fields = new[] { F("code", FieldType.Text, R("length", RuleType.FixedLength, "five")) };

            var error = Assert.Throws<ArgumentException>(() => Evaluate(fields, Point("code", FieldType.Text, V("ABCDE"))));
            Assert.Contains("five", error.Message);
        }

        [Fact]
        public void Expressions_bind_products_first_group_left_to_right_and_compare_at_five_decimals()
        {
            var context = new ExtractionResultDataContext(new DocumentTaxonomy(), new ExtractionResult());
            var evaluator = new MExpressionEvaluator(context);

            Assert.Equal(3m, evaluator.Evaluate(MExpression.Parse("10 - 4 - 3")));
            Assert.Equal(14m, evaluator.Evaluate(MExpression.Parse("2 + 3 * 4")));
            Assert.Equal(20m, evaluator.Evaluate(MExpression.Parse("(2 + 3) * 4")));
            Assert.True(evaluator.BoolEvaluate(MExpression.Parse("12.3456789 = 12.345671")));
            Assert.True(evaluator.BoolEvaluate(MExpression.Parse("1 + 1 >= 2")));
        }

        [Fact]
        public void Expression_errors_name_the_failing_part_and_fail_the_rule_instead_of_throwing()
        {
            var context = new ExtractionResultDataContext(new DocumentTaxonomy(), new ExtractionResult());
            var evaluator = new MExpressionEvaluator(context);

            Assert.Contains("not a boolean operator", Assert.ThrowsAny<Exception>(() => evaluator.BoolEvaluate(MExpression.Parse("1 + 2"))).Message);
            Assert.StartsWith("Error evaluating right", Assert.Throws<MEvaluatorException>(() => evaluator.BoolEvaluate(MExpression.Parse("1 = 2 / 0"))).Message);
            Assert.Contains("not number: abc", Assert.Throws<MEvaluatorException>(() => evaluator.Evaluate(MExpression.Parse("abc + 1"))).Message);

            // A value with no derived number fails the expression rule.
            var fields = new[] { F("total", FieldType.Number, R("positive", RuleType.BooleanExpression, "0", comparison: ComparisonOperator.GreaterThan)) };
            Assert.False(Evaluate(fields, Point("total", FieldType.Number, V("lots"))).Single().IsValid);
        }

        [Fact]
        public void A_table_sum_over_a_missing_table_is_an_expression_error()
        {
            var evaluator = new MExpressionEvaluator(new ExtractionResultDataContext(new DocumentTaxonomy(), new ExtractionResult()));

            Assert.Contains("items", Assert.Throws<MEvaluatorException>(() => evaluator.Evaluate(MExpression.Parse("items agg_add amount"))).Message);
        }
    }
}
