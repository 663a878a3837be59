extern alias P084;

using System;
using System.Collections.Generic;
using System.Linq;
using P084::UiPath.IntelligentOCR.Activities.DataExtraction.ExtractionResults;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using Xunit;

namespace Enterprise.Tests.P307
{
    /// <summary>What the data extraction scope does with its extractors' results: check, map back, filter, merge.</summary>
    public class ExtractionResultsProcessorTests
    {
        private static readonly Field[] Taxonomy =
        {
            new Field { FieldId = "invoice.total", FieldName = "Total", Type = FieldType.Number },
            new Field { FieldId = "invoice.vendor", FieldName = "Vendor", Type = FieldType.Text },
            new Field { FieldId = "invoice.date", FieldName = "Date", Type = FieldType.Date },
        };

        [Fact]
        public void MergeResults_TakesEachFieldFromTheFirstExtractorThatFoundItAndFillsInTheRest()
        {
            var first = new[] { Missing("invoice.total"), Point("INVOICE.VENDOR", "ACME", 0.9f, confirmed: true) };
            var second = new[] { Point("invoice.total", "12.50", 0.7f), Point("invoice.vendor", "Other", 1f) };

            var merged = ExtractionResultsProcessor.MergeResultsAndFillInBlanks(Taxonomy, new[] { first, second }, out var metrics);

            Assert.Equal(new[] { "12.50", "ACME", null }, merged.Select(p => p.Values?.FirstOrDefault()?.Value));
            Assert.Equal(new[] { "Total", "Vendor", "Date" }, merged.Select(p => p.FieldName));
            Assert.Equal(FieldType.Date, merged[2].FieldType);
            Assert.False(merged[1].OperatorConfirmed || merged[1].Values[0].OperatorConfirmed);
            Assert.Equal(new[] { 1, 1 }, metrics.Select(m => m.ExtractedSimpleValuesCount));
        }

        [Fact]
        public void ValidateResults_RefusesDuplicateFieldsAndFieldsThatWereNotAskedFor()
        {
            var asked = Taxonomy.Take(2).ToArray();

            Assert.True(ExtractionResultsProcessor.ValidateResults("regex", asked, new[] { Point("invoice.total", "1", 1) }, out var none));
            Assert.Equal(string.Empty, none);
            Assert.False(ExtractionResultsProcessor.ValidateResults("regex", asked,
                new[] { Point("invoice.total", "1", 1), Point("INVOICE.TOTAL", "2", 1) }, out var duplicate));
            Assert.Contains("INVOICE.TOTAL", duplicate, StringComparison.OrdinalIgnoreCase);
            Assert.False(ExtractionResultsProcessor.ValidateResults("regex", asked, new[] { Point("invoice.iban", "X", 1) }, out var unknown));
            Assert.Contains("regex", unknown);
        }

        /// <summary>
        /// The extractor's minimum confidence filter (the id mapping that follows it reads the taxonomy
        /// configuration, whose designer capabilities need System.Activities.Presentation, absent under Mono).
        /// </summary>
        [Fact]
        public void RemoveLowConfidenceResults_KeepsOnlyPointsWithAValueAtTheMinimumConfidence()
        {
            var noValues = new ResultsDataPoint("invoice.iban", "IBAN", FieldType.Text) { Values = null };
            var results = new LinkedList<ResultsDataPoint>(new[]
            {
                Point("invoice.total", "12.50", 0.5f), Point("invoice.vendor", "ACME", 0.49f), Missing("invoice.date"), noValues,
            });

            ExtractionResultsProcessor.RemoveLowConfidenceResults(results, 0.5f);

            Assert.Equal(new[] { "invoice.total" }, results.Select(p => p.FieldId));
        }

        private static ResultsDataPoint Point(string id, string value, float confidence, bool confirmed = false) =>
            new ResultsDataPoint(id, id, FieldType.Text, ResultsDataSource.Automatic,
                new[] { new ResultsValue(value, new ResultsContentReference(), confidence, confidence) { OperatorConfirmed = confirmed } }, 3);

        private static ResultsDataPoint Missing(string id) =>
            new ResultsDataPoint(id, id, FieldType.Text, ResultsDataSource.Missing, new ResultsValue[0], 0);
    }
}
