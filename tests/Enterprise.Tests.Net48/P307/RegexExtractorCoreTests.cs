extern alias P084;

using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using P084::UiPath.IntelligentOCR.Activities.DataExtraction.Regex;
using P084::UiPath.IntelligentOCR.Activities.DataExtraction.Regex.Configuration;
using Xunit;

namespace Enterprise.Tests.P307
{
    /// <summary>The regex based extractor's core: capture groups of the configured expressions become data points.</summary>
    public class RegexExtractorCoreTests
    {
        private const string Text = "Invoice 123 Total 45.60\nItem A 1\nItem B 2";

        [Fact]
        public void Extract_TurnsTheCaptureGroupsIntoValuesPointingAtTheirWords()
        {
            var result = Extract(new[] { Field("number") }, new[] { Config("number", @"Invoice (\d+)") });

            var point = Assert.Single(result.DataPoints);
            Assert.Equal("number", point.FieldId);
            var value = Assert.Single(point.Values);
            Assert.Equal("123", value.Value);
            Assert.Equal(1, value.Confidence);
            Assert.Equal(Text.IndexOf("123"), value.Reference.TextStartIndex);
            Assert.Equal(3, value.Reference.TextLength);
        }

        [Fact]
        public void Extract_SplitsASingleValueFieldsConfidenceOverItsMatchesButNotAMultiValueFields()
        {
            var single = Extract(new[] { Field("item") }, new[] { Config("item", @"Item (\w)") });
            var multi = Extract(new[] { Field("item", multiValue: true) }, new[] { Config("ITEM", @"Item (\w)") });

            Assert.Equal(new[] { "A", "B" }, single.DataPoints[0].Values.Select(v => v.Value));
            Assert.All(single.DataPoints[0].Values, v => Assert.Equal(0.5f, v.Confidence));
            Assert.All(multi.DataPoints[0].Values, v => Assert.Equal(1f, v.Confidence));
        }

        [Fact]
        public void Extract_LeavesOutFieldsWithoutConfigurationOrCaptureGroupAndKeepsOnlyOuterGroups()
        {
            var result = Extract(
                new[] { Field("total"), Field("unconfigured"), Field("nogroup") },
                new[] { Config("total", @"Total ((\d+)\.(\d+))"), Config("nogroup", @"Total \d+") });

            var point = Assert.Single(result.DataPoints);
            Assert.Equal("total", point.FieldId);
            Assert.Equal("45.60", Assert.Single(point.Values).Value);
        }

        [Fact]
        public void Extract_MakesATableRowOfEachLineOfTheTableRegion()
        {
            var table = new Field
            {
                FieldId = "items", FieldName = "items", Type = FieldType.Table,
                Components = new[] { Field("name"), Field("count") },
            };
            var configuration = new TableFieldExpressionConfiguration { FieldId = "items", Expression = @"(Item[\s\S]*)" };
            configuration.ColumnConfigurations.Add(Config("name", @"Item (\w)"));
            configuration.ColumnConfigurations.Add(Config("count", @"(\d+)$"));

            var result = Extract(new[] { table }, new FieldExpressionConfiguration[] { configuration });

            var rows = Assert.Single(Assert.Single(result.DataPoints).Values).Components;
            Assert.NotNull(rows);
            var cells = rows.SelectMany(r => r.Values).SelectMany(v => v.Components ?? new ResultsDataPoint[0])
                .Select(c => c.FieldId + "=" + c.Values[0].Value).ToList();
            // The first row is the table's header (no header was extracted, so each cell names its column).
            Assert.Equal(new[] { "name=name", "count=count", "name=A", "count=1", "name=B", "count=2" }, cells);
        }

        private static ExtractorResult Extract(Field[] fields, FieldExpressionConfiguration[] configurations) =>
            RegexExtractorCore.Extract(fields, configurations, false, Dom(Text), Text, new ResultsDocumentBounds(0, 1, 0, Text.Length));

        private static Field Field(string id, bool multiValue = false) =>
            new Field { FieldId = id, FieldName = id, Type = FieldType.Text, IsMultiValue = multiValue, Components = new Field[0] };

        private static FieldExpressionConfiguration Config(string id, string expression) =>
            new FieldExpressionConfiguration { FieldId = id, Expression = expression, Options = RegexOptions.Multiline };

        /// <summary>One page with a word group per line (20 points apart); each word 10 points wide per character, 15 high.</summary>
        internal static Document Dom(string text)
        {
            var groups = new List<WordGroup>();
            var lineStart = 0;
            var lineNumber = 0;
            foreach (var line in text.Split('\n'))
            {
                var words = new List<Word>();
                var index = 0;
                foreach (var part in line.Split(' '))
                {
                    float left = index * 10, top = lineNumber * 20, right = left + part.Length * 10, bottom = top + 15;
                    words.Add(new Word
                    {
                        Text = part,
                        IndexInText = lineStart + index,
                        Box = Box.CreateUnchecked(top, left, right - left, bottom - top),
                        Polygon = new Polygon(new[] { new PointF(left, bottom), new PointF(right, bottom), new PointF(right, top), new PointF(left, top) }),
                        OcrConfidence = 1,
                        VisualLineNumber = lineNumber,
                    });
                    index += part.Length + 1;
                }

                groups.Add(new WordGroup { Words = words.ToArray(), IndexInText = lineStart, Length = line.Length });
                lineStart += line.Length + 1;
                lineNumber++;
            }

            var section = new PageSection { WordGroups = groups.ToArray(), IndexInText = 0, Length = text.Length, Language = "en" };
            var page = new Page
            {
                PageIndex = 0, Size = Box.CreateUnchecked(0, 0, 600, 800), Sections = new[] { section },
                IndexInText = 0, TextLength = text.Length, PageMetadata = new List<Metadata>(),
            };
            return new Document
            {
                DocumentId = "doc", ContentType = "application/pdf", Length = text.Length,
                Pages = new[] { page }, DocumentMetadata = new List<Metadata>(),
            };
        }
    }
}
