extern alias P084;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using P084::UiPath.TorvaVio.Data;
using UiPath.TorvaVio.ValidationStation.Providers;
using UiPath.TorvaVio.ValidationStation.Storage.Http;
using Xunit;

namespace Enterprise.Tests.P161
{
    public class ValidationStationTests
    {
        private static Field TextField(string id, params Rule[] rules) => new Field
        {
            FieldId = id,
            IsMultiValue = id == "note",
            FieldName = id,
            Type = FieldType.Text,
            Components = new Field[0],
            SetValues = new string[0],
            RuleSet = new RuleSet { Rules = rules }
        };

        private static ResultsDataPoint DataPoint(string id, params string[] values) =>
            new ResultsDataPoint(id, id, FieldType.Text, ResultsDataSource.Automatic,
                values.Select(v => new ResultsValue(v, v, new ResultsDataPoint[0], null, new ResultsDerivedField[0], 1, 1, false)).ToArray(), 0);

        [Fact]
        public async Task Business_rules_pass_a_matching_value_and_fail_a_missing_mandatory_one()
        {
            var taxonomy = new DocumentTaxonomy
            {
                DocumentTypes = new[]
                {
                    new DocumentType
                    {
                        DocumentTypeId = "invoice",
                        Name = "Invoice",
                        Fields = new[]
                        {
                            TextField("number",
                                new Rule { Name = "required", Type = RuleType.Mandatory, LogicalOperator = LogicalOperator.AND },
                                new Rule { Name = "prefix", Type = RuleType.StartsWith, Expression = "INV", LogicalOperator = LogicalOperator.AND }),
                            TextField("vendor", new Rule { Name = "vendor required", Type = RuleType.Mandatory, LogicalOperator = LogicalOperator.AND }),
                            TextField("note", new Rule { Name = "short", Type = RuleType.Regex, Expression = "^x+$", LogicalOperator = LogicalOperator.AND })
                        }
                    }
                }
            };
            var result = new ExtractionResult
            {
                ResultsDocument = new ResultsDocument { DocumentTypeId = "invoice", Fields = new[] { DataPoint("number", "INV-7"), DataPoint("note", "xx", "xy") } }
            };

            using (var store = new OneTimeUrlContentProvider(new HttpContentLoader()))
            {
                var results = (await new DataProvider(store, store).EvaluateBusinessRules(result, taxonomy)).ToDictionary(r => r.FieldId);

                Assert.True(results["number"].IsValid);
                Assert.False(results["vendor"].IsValid);
                Assert.Equal("vendor required", results["vendor"].FailedRules.Single().Name);
                // A multi-value field: one of its two values breaks the rule, so the field fails while the first value passes.
                Assert.False(results["note"].IsValid);
                Assert.Equal(new[] { true, false }, results["note"].Values.Select(v => v.IsValid));
            }
        }

        [Fact]
        public async Task Submitting_to_a_document_that_is_not_loaded_fails_with_the_station_messages()
        {
            using (var store = new OneTimeUrlContentProvider(new HttpContentLoader()))
            {
                var provider = new DataProvider(store, store);
                var context = new OperationContext("doc-1", CancellationToken.None);

                var submitted = await provider.SubmitExtractedData(context, new ExtractionResult());
                var reported = await provider.SubmitExceptionReport(context, new ExceptionReport());

                Assert.False(submitted.IsSuccessful);
                Assert.Equal(UiPath.TorvaVio.ValidationStation.Properties.UiPath_TorvaVio_ValidationStation.FieldExtraction_ThereWasAnErrorSubmittingTheExtractedData, submitted.ErrorMessage);
                Assert.False(reported.IsSuccessful);
                Assert.Equal(UiPath.TorvaVio.ValidationStation.Properties.UiPath_TorvaVio_ValidationStation.Document_ExceptionReportSaveFailedMessage, reported.ErrorMessage);
                Assert.Null(await provider.GetExtractedData(context));
            }
        }
    }
}
