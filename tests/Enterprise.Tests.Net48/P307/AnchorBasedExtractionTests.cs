extern alias P084;

using System.Linq;
using P084::UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased;
using P084::UiPath.IntelligentOCR.Activities.DataExtraction.AnchorBased.Configuration;
using P084::UiPath.TorvaVio.Data.StringSearch;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using Xunit;

namespace Enterprise.Tests.P307
{
    /// <summary>
    /// The anchor based extractor's work (with the activity's own options): a field's values are the words at the
    /// designed offset from each place of its label, best first, where the label's anchors stand as designed.
    /// </summary>
    public class AnchorBasedExtractionTests
    {
        // Words sit at 10 points per character, 20 points per line (see RegexExtractorCoreTests.Dom).
        private const string Text = "Invoice\nTotal: 45.60\nNotes\nTotal: 99.00";

        private static readonly Field[] Fields = { new Field { FieldId = "total", FieldName = "Total", Type = FieldType.Number, Components = new Field[0] } };

        [Fact]
        public void ExtractFromDocument_ReadsTheValueAtTheOffsetOfEachLabelTheOneWhoseAnchorStandsAsDesignedFirst()
        {
            // Designed on the first "Total:" (line 1) with "Invoice" right above it.
            var underInvoice = Extract(Total(line: 1, new DomElement("Invoice", Line(0, 7))));
            // Designed on the second "Total:" (line 3) with "Notes" right above it.
            var underNotes = Extract(Total(line: 3, new DomElement("Notes", Line(2, 5))));

            var values = Assert.Single(underInvoice.DataPoints).Values;
            Assert.Equal(new[] { "45.60", "99.00" }, values.Select(v => v.Value));
            Assert.True(values[0].Confidence > values[1].Confidence);
            Assert.Equal(Text.IndexOf("45.60"), values[0].Reference.TextStartIndex);
            Assert.Equal("99.00", underNotes.DataPoints.Single().Values.First().Value);
        }

        [Fact]
        public void ExtractFromDocument_FindsNothingWhereARequiredAnchorIsMissing()
        {
            Assert.Empty(Extract(Total(line: 1, new DomElement("Receipt", Line(0, 7)))).DataPoints);
            Assert.Equal(2, Extract(Total(line: 1)).DataPoints.Single().Values.Length);
        }

        /// <summary>"Total:" on the line given; the value box 40 points right of the label's centre, one line high.</summary>
        private static FieldDescriptor Total(int line, params DomElement[] anchors) =>
            new FieldDescriptor(Box.CreateUnchecked(-7.5, 40, 50, 15), new DomElement("Total:", Line(line, 6)), anchors);

        private static Box Line(int line, int characters) => Box.CreateUnchecked(line * 20, 0, characters * 10, 15);

        private static ExtractorResult Extract(FieldDescriptor descriptor)
        {
            var extractor = new AnchorBasedDocumentExtractor(new AnchorBasedService(0.65, new StringSearchOptions(30, 30, true)));
            return extractor.ExtractFromDocument(Fields, new[] { new AnchorBasedFieldConfiguration("TOTAL", descriptor) },
                RegexExtractorCoreTests.Dom(Text), new ResultsDocumentBounds(0, 1, 0, Text.Length));
        }
    }
}
