extern alias P013;
extern alias P084;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using P013::UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.Common;
using P013::UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.IntelligentClassifier;
using P013::UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ViewModels.KeywordEditor;
using P013::UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.ViewModels.Aliases;
using P013::UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder;
using P013::UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels;
using P013::UiPath.IntelligentOCR.Activities.Design.Utils;
using P013::UiPath.Shared.Activities.Design.Services;
using P084::UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using P084::UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
using P084::UiPath.TorvaVio.Data.Taxonomy;
using Xunit;

namespace Enterprise.Tests.P291
{
    /// <summary>
    /// The document understanding designers' windows need WPF, which doesn't run here; their view
    /// models, the regex builder and the keyword lists are plain logic.
    /// </summary>
    public class DesignerLogicTests
    {
        private static RegExPart Part(string operation, string value, string quantifier, string first, bool capture = false) =>
            new RegExPart(operation, quantifier, 0) { OperationValue = value, QuantifierFirstValue = first, Capture = capture };

        [Fact]
        public void The_regex_builder_joins_its_parts_into_one_expression_that_finds_the_value()
        {
            var parts = new ObservableCollection<RegExPart>
            {
                Part("LIT", "No.", "EXT", "1"),
                Part("WHITESP", @"\s", "ANY", "*"),
                Part("DIG", @"\d", "BXYT", "2", capture: true),
            };
            parts[2].QuantifierSecondValue = "4";

            string expression = RegExUtils.UpdateFullExpression(parts, isExplicitCaptureEnabled: true);

            Assert.Equal(@"No\.\s*(?<group1>\d{2,4})", expression);
            Assert.Equal("123", Regex.Match("Invoice No. 123", expression).Groups["group1"].Value);
            var match = Assert.Single(RegExUtils.GetFullMatchPositions("Invoice No. 123", expression, RegexOptions.None));
            Assert.Equal((8, 15), (match.Start, match.End));
        }

        [Fact]
        public void A_literal_with_a_count_is_grouped_and_an_invalid_pattern_marks_no_match()
        {
            Assert.Equal("(?:ab){2}", RegExUtils.UpdateFullExpression(new ObservableCollection<RegExPart> { Part("LIT", "ab", "EXT", "2") }, false));
            Assert.Equal("(x)", RegExUtils.UpdateFullExpression(new ObservableCollection<RegExPart> { Part("ADV", "x", "EXT", "1", capture: true) }, false));

            var invalid = Assert.Single(RegExUtils.GetFullMatchPositions("text", "(", RegexOptions.None));
            Assert.Equal((-1, -1), (invalid.Start, invalid.End));
        }

        [Fact]
        public void Saved_builder_parts_of_the_first_version_are_read_back_unescaped()
        {
            var saved = new RegexPartsModel(new List<RegExPart> { Part("LIT", "a.b", "EXT", "1") }).Serialize();
            var reread = RegexPartsModel.Deserialize(saved);
            Assert.Equal(RegexPartsModel.CurrentVersion, reread.Version);
            Assert.Equal("a.b", reread.Parts.Single().OperationValue);

            // The first version stored the bare list, its literals already escaped.
            string firstVersion = saved.Substring(saved.IndexOf('['), saved.LastIndexOf(']') - saved.IndexOf('[') + 1).Replace("a.b", @"a\\.b");
            var migrated = RegexPartsModel.Deserialize(firstVersion);

            Assert.Equal(2, migrated.Version);
            Assert.Equal("a.b", migrated.Parts.Single().OperationValue);
        }

        [Fact]
        public void The_keyword_list_reads_back_what_it_writes_and_knows_when_it_was_edited()
        {
            var keywords = new StringListViewModel(new[] { "Tax \"Invoice\"", "Total" });
            Assert.Equal("\"Tax \"\"Invoice\"\"\", \"Total\"", keywords.ListAsString);
            Assert.False(keywords.IsDirty);

            keywords.ListAsString = keywords.ListAsString;
            Assert.False(keywords.IsDirty);

            keywords.ListAsString = " \"Total\" , Amount due ,, \"Tax \"\"Invoice\"\"\"";
            Assert.Equal(new[] { "Total", "Amount due", "Tax \"Invoice\"" }, keywords.ToArray());
            Assert.True(keywords.IsDirty);
            Assert.Empty(KeywordListParser.Parse("  "));
        }

        [Fact]
        public void An_extractor_alias_is_unique_whatever_its_case_unless_duplicates_are_allowed()
        {
            var aliases = new AliasMapper(new Dictionary<string, string> { ["regex"] = "Regex", ["form"] = "Forms" }, supportsDuplicatedAliases: false);
            string changed = null;
            aliases.AliasChanged += (sender, alias) => changed = alias;

            Assert.False(aliases.IsAliasValid("form", "REGEX"));
            Assert.True(aliases.IsAliasValid("regex", "REGEX"));
            Assert.True(aliases.IsAliasValid("form", "Other"));

            aliases.DeleteMapping("regex");
            Assert.Equal("Regex", changed);
            Assert.True(aliases.IsAliasValid("form", "regex"));

            aliases.RegisterAlias("form", "Invoices");
            Assert.True(aliases.TryGetAlias("form", out var alias));
            Assert.Equal("Invoices", alias);
            Assert.True(new AliasMapper(null, supportsDuplicatedAliases: true).IsAliasValid("a", "b"));
        }

        [Fact]
        public void The_minimum_confidence_is_checked_as_typed_and_saved_as_a_plain_number()
        {
            Assert.True(ValidationUtils.ValidateMinimumConfidence("100"));
            Assert.False(ValidationUtils.ValidateMinimumConfidence("101"));
            Assert.False(ValidationUtils.ValidateMinimumConfidence("high"));
            Assert.Equal(0, ParsingUtils.ParseMinimumConfidence("high"));
            Assert.Equal(80, ParsingUtils.ParseMinimumConfidence("80"));
            Assert.True(ValidationUtils.ValidateMappedId("\"total\""));
            Assert.False(ValidationUtils.ValidateMappedId("total"));
        }

        private static DocumentType Type(string id, string name) =>
            new DocumentType(id, "Finance", "Bills", name, null, null, ImmutableArray<Field>.Empty);

        [Fact]
        public void The_keyword_editor_lists_every_document_type_and_saves_only_the_sets_that_hold_keywords()
        {
            var taxonomy = new DocumentTaxonomy(ImmutableArray.Create(Type("receipt", "Receipt"), Type("invoice", "Invoice")),
                ImmutableArray<DocumentGroup>.Empty, ImmutableArray<LanguageInfo>.Empty);
            var learned = new Keyword(ImmutableArray.Create("tax invoice"), 3, 0.7, new DateTime(2024, 5, 1));
            var editor = new KeywordEditorViewModel();

            editor.LoadData(taxonomy, ImmutableArray.Create(
                new ClassificationInformation("INVOICE", ImmutableArray.Create(learned)),
                new ClassificationInformation("memo", ImmutableArray.Create(new Keyword(ImmutableArray.Create("memo"), 1)))));

            Assert.Equal(new[] { "Invoice", string.Format(P013::UiPath.IntelligentOCR.Activities.Design.Properties.UiPath_IntelligentOCR_Activities_Design.KeywordEditorWindow_MissingFromTaxonomy, "memo"), "Receipt" }, editor.EditorData.Select(group => group.DocumentDisplayName));
            Assert.False(editor.IsDirty());

            var invoice = editor.EditorData[0];
            invoice.KeywordSetList.Single().ListAsString = "\"tax invoice\", \"invoice no\"";
            var receipt = editor.EditorData[2];
            receipt.AddNewKeywordSet();
            var memo = editor.EditorData[1].KeywordSetList.Single();
            editor.RemoveKeywordSetByReference(memo);
            Assert.True(editor.IsDirty());

            var saved = editor.ExportData();

            Assert.Equal(new[] { "invoice", "memo", "receipt" }, saved.Select(item => item.DocumentTypeId));
            var invoiceKeywords = saved[0].Keywords.Single();
            Assert.Equal(new[] { "tax invoice", "invoice no" }, invoiceKeywords.Values);
            Assert.Equal((3, 0.7, learned.LastUpdated), (invoiceKeywords.NumberOfTimesConfirmed, invoiceKeywords.Confidence, invoiceKeywords.LastUpdated));
            Assert.Empty(saved[1].Keywords);
            Assert.Empty(saved[2].Keywords);
        }

        [Fact]
        public void An_enum_property_is_written_as_its_member_and_read_back_from_that_text_only()
        {
            var enums = new EnumService();

            Assert.Equal("DayOfWeek.Friday", enums.GetExpressionTextFromLiteral(typeof(DayOfWeek), 5));
            Assert.Null(enums.GetExpressionTextFromLiteral(typeof(DayOfWeek), "Friday"));
            Assert.Equal(5, enums.ParseExpression(typeof(DayOfWeek), " dayofweek.FRIDAY "));
            Assert.Null(enums.ParseExpression(typeof(DayOfWeek), "Friday"));
            Assert.Null(enums.ParseExpression(typeof(DayOfWeek), "DayOfWeek.Holiday"));
            Assert.Equal("Shade.Dark", enums.GetExpressionTextFromLiteral(typeof(Shade), Shade.Dark));
            Assert.Equal(1, enums.ParseExpression(typeof(Shade), "Shade.Dark"));
        }

        private enum Shade : byte { Light, Dark }

        private static AggregateDocumentKeywordVector Vector(string id, int documents, params string[] termsByScore)
        {
            var terms = termsByScore.Select((term, i) => new TermWithScore(term, (double)(termsByScore.Length - i), new DateTime(2024, 5, 1))).Reverse().ToImmutableArray();
            return new AggregateDocumentKeywordVector(id, documents, terms, new KeywordVector(id, documents, terms.Reverse().Take(60).ToImmutableArray()), 1000, documents,
                ImmutableArray<DocumentKeywordVector>.Empty);
        }

        [Fact]
        public void The_intelligent_classifier_shows_a_types_training_by_score_and_keeps_it_unsaved_until_committed()
        {
            var selected = 0;
            var invoice = new DocumentTypeViewModel(Type("invoice", "Invoice"), null, _ => { }, () => selected++);
            Assert.False(invoice.HasBeenTrained);
            Assert.False(invoice.IsDirty);

            var words = Enumerable.Range(0, 70).Select(i => "w" + i).ToArray();
            invoice.UpdateWithTraining(Vector("invoice", 3, words));

            Assert.True(invoice.IsDirty);
            Assert.Equal(3, invoice.TrainedFileCount);
            Assert.Equal(words, invoice.WordVector.ToArray());
            Assert.Equal(words.Take(50), invoice.FirstPageWordVector.ToArray());
            Assert.Equal("60 words", invoice.VectorWordCountText);
            invoice.CommitChanges();
            Assert.False(invoice.IsDirty);

            var orphan = new DocumentTypeViewModel(null, Vector("memo", 1, "memo"), _ => { }, () => { });
            Assert.Equal(("memo", "memo", true), (orphan.DocumentTypeId, orphan.DocumentDisplayName, orphan.MissingFromTaxonomy));
        }
    }
}
