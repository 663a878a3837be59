extern alias P084;

using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P313;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.DocumentModel;
using P084::UiPath.TorvaVio.PositionBasedExtraction;
using P084::UiPath.TorvaVio.PositionBasedExtraction.Extraction;
using P084::UiPath.TorvaVio.PositionBasedExtraction.Storage;
using P084::UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection;
using UiPath.TorvaVio.ImageProcessing.SignatureDetection;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;
using Xunit;
using Contracts = UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace Enterprise.Tests.P201
{
    /// <summary>The two strings an activity persists its templates and settings in, as the form extractor starts them.</summary>
    internal sealed class PersistedTemplates : IFormTemplatesPersistenceObject
    {
        public string SerializedTemplates { get; set; } = "[]";
        public string SerializedSettings { get; set; } = "{}";
    }

    public sealed class PositionBasedTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p201-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private static readonly (string, float, float)[] s_orderForm =
        {
            ("PURCHASE", 60, 40), ("ORDER", 280, 40), ("Supplier", 60, 120), ("Northwind", 260, 120),
            ("Delivery", 480, 40), ("Address", 660, 40), ("Number", 60, 300), ("4711", 260, 300),
            ("Payment", 480, 300), ("Terms", 660, 300),
        };

        private static async Task<(TokenizedDocument Document, Content Content)> Scan(string id, params (string, float, float)[] words)
        {
            var content = await Digitized.WhitePng(id, 850, 450);
            return (await Digitized.Digitize(content, new WordsOcrEngine(words)), content);
        }

        /// <summary>A template of the scanned form: its evidence words and one field box over the order number.</summary>
        private static FormTemplate OrderTemplate(TokenizedDocument document)
        {
            var page = document.Pages[0];
            var evidence = new EvidenceGenerator().GenerateEvidence(page, ImmutableArray<Box>.Empty);
            var number = page.GetWordsInSections().Single(w => w.Text == "4711").Box;
            var field = new FieldTemplate("purchase.order.number", Box.CreateUnchecked(number.Top - 5, number.Left - 5, number.Width + 10, number.Height + 10));
            var pageTemplate = new PageTemplate(evidence, ImmutableArray.Create(field), ImmutableArray<TableTemplate>.Empty, 0, page.Size, 0);
            return new FormTemplate("purchase.order", "po-form", "Purchase order", "png", ImmutableArray.Create(pageTemplate));
        }

        private PositionBasedExtractionProcessor Processor(FormTemplateStorage storage) =>
            new PositionBasedExtractionProcessor(storage, new FieldTemplateMetadataProvider(storage), new NoOpDUServerCaller(), new NoSignatureDetectionEngine(), new EmptyAreaDetector());

        private FormTemplateStorage Storage(PersistedTemplates persisted = null) => new FormTemplateStorage(_folder, "persistence-1", persisted ?? new PersistedTemplates());

        [Fact]
        public async Task A_scan_of_a_stored_form_is_classified_as_its_document_type()
        {
            var (document, content) = await Scan("scan1", s_orderForm);
            using (var storage = Storage())
            {
                await storage.CreateTemplate(OrderTemplate(document));
                var processor = Processor(storage);

                using (var outcome = await processor.TryMatch(document, content, new[] { "PURCHASE.ORDER" }, CancellationToken.None))
                {
                    Assert.True(outcome.IsMatchSuccessful);
                    Assert.Equal("po-form", outcome.Template.FormId);
                    Assert.Equal(0, outcome.FirstPageIndex);
                    var result = ClassificationResultMapper.Map(outcome,
                        ImmutableArray.Create(new ClassifierDocumentType { DocumentTypeId = "purchase.order" }), document, content);
                    Assert.Equal("purchase.order", result.DocumentTypeId);
                    Assert.Equal("scan1", result.DocumentId);
                    Assert.Equal("Fixed Form Classifier", result.ClassifierName);
                    Assert.True(result.Confidence > 0.5f);
                }

                using (var other = await processor.TryMatch(document, content, new[] { "invoice" }, CancellationToken.None))
                    Assert.False(other.IsMatchSuccessful);
                var (letter, letterContent) = await Scan("letter", ("Dear", 60, 40), ("Customer", 260, 40), ("Regards", 60, 300));
                using (var unmatched = await processor.TryMatch(letter, letterContent, new[] { "purchase.order" }, CancellationToken.None))
                    Assert.False(unmatched.IsMatchSuccessful);
                var text = await Digitized.PlainText("txt", "PURCHASE ORDER Supplier Northwind");
                using (var plain = await processor.TryMatch(text.Document, await Digitized.Text("txt", text.Text), new[] { "purchase.order" }, CancellationToken.None))
                    Assert.False(plain.IsMatchSuccessful);
            }
        }

        [Theory]
        [InlineData("purchase.order.number")]
        [InlineData("PURCHASE.ORDER.NUMBER")]
        public async Task The_value_under_a_field_box_is_extracted_from_a_matching_scan(string fieldId)
        {
            var (template, _) = await Scan("template", s_orderForm);
            var moved = s_orderForm.Select(w => (w.Item1 == "4711" ? "9052" : w.Item1, w.Item2 + 12, w.Item3 + 8)).ToArray();
            var (document, content) = await Scan("scan2", moved);
            using (var storage = Storage())
            {
                await storage.CreateTemplate(OrderTemplate(template));
                var fields = new[] { new Contracts.Field { FieldId = fieldId, FieldName = "Number", Type = Contracts.FieldType.Text, Components = new Contracts.Field[0], SetValues = new string[0] } };

                var result = await Processor(storage).ExtractData("purchase.order", document, content, 50, fields, CancellationToken.None);

                var number = Assert.Single(result.DataPoints, d => d.FieldId == "purchase.order.number");
                Assert.Equal("9052", Assert.Single(number.Values).Value);
                Assert.Equal(1, result.NbOfPagesProcessedForExtraction);
                Assert.Empty((await Processor(storage).ExtractData("invoice", document, content, 50, fields, CancellationToken.None)).DataPoints);
            }
        }

        [Fact]
        public async Task Templates_are_kept_by_form_id_and_their_document_type_and_file_type_stay_fixed()
        {
            var page = new PageTemplate(ImmutableArray.Create(new TokenTemplate("PURCHASE", Box.CreateUnchecked(40, 60, 160, 24))),
                ImmutableArray.Create(new FieldTemplate("purchase.order.number", Box.CreateUnchecked(295, 255, 90, 34))),
                ImmutableArray<TableTemplate>.Empty, 0, Box.CreateUnchecked(0, 0, 850, 450), 0);
            var template = new FormTemplate("purchase.order", "po-form", "Purchase order", ".png", ImmutableArray.Create(page));
            var persisted = new PersistedTemplates();
            using (var storage = Storage(persisted))
            {
                await storage.CreateTemplate(template);
                await Assert.ThrowsAsync<InvalidOperationException>(() => storage.CreateTemplate(template.WithFormId("PO-FORM")));
                await Assert.ThrowsAsync<InvalidOperationException>(() => storage.UpdateTemplate(template.WithDocumentTypeId("invoice")));
                await storage.UpdateTemplate(template.WithFormName("Order v2"));
                Assert.True(storage.AreTemplatesPresent());
            }

            using (var reopened = Storage(persisted))
            {
                Assert.Equal("Order v2", (await reopened.GetTemplate("Po-Form")).FormName);
                Assert.Equal("purchase.order.number", reopened.GetTemplates().Single().Pages[0].Fields.Single().Field);
                await reopened.DeleteTemplate("po-form");
                Assert.False(reopened.AreTemplatesPresent());
                await Assert.ThrowsAsync<InvalidOperationException>(() => reopened.DeleteTemplate("po-form"));
            }
        }

        [Fact]
        public void Boolean_fields_read_yes_or_no_from_their_synonyms()
        {
            using (var storage = Storage())
            {
                storage.SaveBooleanSynonyms("purchase.order", true, new[] { "Yes", "Approved" });
                storage.SaveBooleanSynonyms("purchase.order", false, new[] { "No", "Rejected" });
                var settings = storage.GetSettings().DocTypeSettings.Single();
                var interpreter = new BooleanFieldInterpreter(settings.BooleanSynonymsForYes, settings.BooleanSynonymsForNo);

                Assert.Equal("Yes", interpreter.ExtractBooleanResult("APPROVED by manager"));
                Assert.Equal("No", interpreter.ExtractBooleanResult("rejected"));
                Assert.Null(interpreter.ExtractBooleanResult("Approved then Rejected"));
                Assert.Null(interpreter.ExtractBooleanResult("pending"));
                Assert.Equal(0.75f, interpreter.GetExtractionConfidence("Yes:"));
                Assert.Equal(1f, interpreter.GetExtractionConfidence("\u2612 Yes"));
                Assert.Equal(0f, interpreter.GetExtractionConfidence("Yes No"));
            }
        }
    }
}
