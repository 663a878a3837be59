extern alias P084;

using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P313;
using Newtonsoft.Json.Linq;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.DocumentModel;
using P084::UiPath.TorvaVio.Data.Extraction;
using P084::UiPath.TorvaVio.DocumentClassification.Classification.KeywordClassification;
using P084::UiPath.TorvaVio.DocumentClassification.Classification.KeywordVectorClassification;
using P084::UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using P084::UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning;
using P084::UiPath.TorvaVio.DocumentClassification.Mappers;
using P084::UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.DocumentProcessing.Contracts.Results;
using Xunit;

namespace Enterprise.Tests.P084
{
    public sealed class KeywordClassificationTests : IDisposable
    {
        private static readonly ImmutableArray<string> s_types = ImmutableArray.Create("invoice", "receipt");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p084-" + Guid.NewGuid().ToString("N"));

        public KeywordClassificationTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>A validated result whose type evidence is the given text, as the trainer activities hand it over.</summary>
        private static ExtractedData Validated(TokenizedDocument document, string text, string documentTypeId, string evidence)
        {
            var reference = evidence == null ? null : ContentReference.CreateReference(document, text.IndexOf(evidence, StringComparison.Ordinal), evidence.Length);
            var typeField = ExtractedValue.AutomaticValue(document, evidence ?? "typed by hand", reference, 1f);
            var last = document.Pages.Last();
            var bounds = new DocumentBounds(0, document.Pages.Length, 0, last.IndexInText + last.TextLength);
            var logical = new LogicalDocument(documentTypeId, documentTypeId, "Bills", "Finance", typeField, ResultsDataSource.Manual, 1,
                ImmutableArray<DataPoint>.Empty, 1, bounds, "eng");
            return new ExtractedData(document.DocumentId, 1, logical);
        }

        private static Task<DocumentTypeDataPoint> Classify(IKeywordProvider keywords, (TokenizedDocument Document, string Text) doc) =>
            new KeywordBasedClassifier(keywords, s_types).ExtractDocumentTypes(doc.Document, doc.Text, new OperationContext(doc.Document.DocumentId, CancellationToken.None));

        [Fact]
        public async Task Keywords_learned_from_a_validated_document_classify_the_next_one()
        {
            var file = Path.Combine(_folder, "keywords.json");
            var training = await Digitized.PlainText("train1", "ACME Ltd\nTax Invoice number 1001\nTotal due 50");
            using (var learning = new KeywordLearningManager(new FileKeywordProvider(file)))
            {
                await learning.UpdateLearningInformation(Validated(training.Document, training.Text, "invoice", "Tax Invoice"), training.Document);
                await learning.UpdateLearningInformation(Validated(training.Document, training.Text, "invoice", "Tax Invoice"), training.Document);
            }

            var stored = JArray.Parse(File.ReadAllText(file));
            Assert.Equal("invoice", (string)stored[0]["DocumentTypeId"]);
            Assert.Equal("tax invoice", (string)stored[0]["Keywords"][0]["Values"][0]);
            Assert.Equal(2, (int)stored[0]["Keywords"][0]["NumberOfTimesConfirmed"]);

            var next = await Digitized.PlainText("doc9", "Globex\nTAX INVOICE 2002\nAmount 75");
            var dataPoint = await Classify(new FileKeywordProvider(file), next);

            Assert.Equal("invoice", dataPoint.DocumentTypeId);
            Assert.Equal("TAX INVOICE", next.Text.Substring(dataPoint.Reference.TextStartIndex, dataPoint.Reference.TextLength));
            var result = DocumentTypeDataPointMapper.Map(dataPoint);
            Assert.Equal("invoice", result.DocumentTypeId);
            Assert.Equal("doc9", result.DocumentId);
            Assert.True(result.Confidence > 0 && result.Confidence <= 1);
            Assert.Equal(0, result.DocumentBounds.StartPage);
            Assert.Equal(1, result.DocumentBounds.PageCount);
        }

        [Fact]
        public async Task A_type_full_of_stale_keywords_drops_one_when_a_new_phrase_is_learned()
        {
            var file = Path.Combine(_folder, "keywords.json");
            var stale = string.Join(",", Enumerable.Range(0, 256).Select(i => "{\"Values\":[\"word" + i + "\"],\"NumberOfTimesConfirmed\":1,\"LastUpdated\":\"2020-01-01T00:00:00\"}"));
            File.WriteAllText(file, "[{\"DocumentTypeId\":\"invoice\",\"Keywords\":[" + stale + "]}]");
            var training = await Digitized.PlainText("train3", "Tax Invoice 1");
            using (var learning = new KeywordLearningManager(new FileKeywordProvider(file)))
                await learning.UpdateLearningInformation(Validated(training.Document, training.Text, "invoice", "Tax Invoice"), training.Document);

            var keywords = (JArray)JArray.Parse(File.ReadAllText(file))[0]["Keywords"];
            Assert.Equal(256, keywords.Count);
            Assert.Equal("tax invoice", (string)keywords.Last["Values"][0]);
        }

        [Fact]
        public async Task Evidence_that_points_at_no_text_is_not_learned()
        {
            var file = Path.Combine(_folder, "keywords.json");
            var training = await Digitized.PlainText("train2", "Tax Invoice 1");
            using (var learning = new KeywordLearningManager(new FileKeywordProvider(file)))
                Assert.Null(await learning.UpdateLearningInformation(Validated(training.Document, training.Text, "invoice", null), training.Document));

            Assert.False(File.Exists(file));
        }

        [Fact]
        public async Task A_keyword_counts_only_when_all_its_words_are_on_the_first_three_pages_of_a_configured_type()
        {
            var keywords = new StringKeywordProvider();
            await keywords.SaveKeywords(ImmutableArray.Create(
                new ClassificationInformation("receipt", ImmutableArray.Create(new Keyword(ImmutableArray.Create("Cash", "Receipt"), 1))),
                new ClassificationInformation("contract", ImmutableArray.Create(new Keyword(ImmutableArray.Create("agreement"), 5))),
                new ClassificationInformation("invoice", ImmutableArray.Create(new Keyword(ImmutableArray.Create("remittance"), 3)))));

            Assert.Null(await Classify(keywords, await Digitized.PlainText("a", "Cash paid\nthis agreement binds")));
            Assert.Null(await Classify(keywords, await Digitized.PlainText("b", "one\n\n\ntwo\n\n\nthree\n\n\nremittance advice")));

            var receipt = await Digitized.PlainText("c", "Receipt for cash\nno 7");
            var found = await Classify(keywords, receipt);
            Assert.Equal("receipt", found.DocumentTypeId);
            Assert.Equal("Receipt for cash", receipt.Text.Substring(found.Reference.TextStartIndex, found.Reference.TextLength));

            // Confidence is relative to the most confirmed keyword of the same type, so a keyword
            // confirmed once loses to the most confirmed keyword of another type.
            Assert.Equal("invoice", (await Classify(keywords, await Digitized.PlainText("d", "Receipt for cash\nremittance advice"))).DocumentTypeId);
        }

        [Fact]
        public void A_keywords_confidence_grows_with_its_share_of_the_most_confirmations()
        {
            var once = new Keyword(ImmutableArray.Create("invoice"), 1);
            Assert.Equal(-1, once.Confidence);
            Assert.Equal(0.2449, once.UpdateConfidence(1).Confidence, 4);
            Assert.Equal(0.91, new Keyword(ImmutableArray.Create("invoice"), 3).UpdateConfidence(3).Confidence, 2);
            Assert.True(once.UpdateConfidence(3).Confidence < new Keyword(ImmutableArray.Create("invoice"), 3).UpdateConfidence(3).Confidence);
            Assert.Throws<ArgumentException>(() => new Keyword(ImmutableArray.Create("invoice"), 4).UpdateConfidence(3));
            Assert.Throws<ArgumentException>(() => new Keyword(ImmutableArray.Create("invoice", " "), 1));
        }

        [Fact]
        public async Task Keyword_vectors_learned_per_type_split_a_batch_into_its_documents()
        {
            const string invoicePage = "Invoice supplier customer quantity price subtotal shipping payment terms amount balance remittance";
            const string receiptPage = "Receipt cashier change tendered register store loyalty points purchase thanks visit again";
            var vectors = new StringKeywordVectorProvider();
            using (var learning = new KeywordVectorLearningManager(vectors))
            {
                var invoice = await Digitized.PlainText("i1", invoicePage);
                await learning.UpdateLearningInformation(ImmutableArray.Create(Validated(invoice.Document, invoice.Text, "invoice", "Invoice")), invoice.Document);
                var receipt = await Digitized.PlainText("r1", receiptPage);
                await learning.UpdateLearningInformation(ImmutableArray.Create(Validated(receipt.Document, receipt.Text, "receipt", "Receipt")), receipt.Document);
            }

            var stored = await vectors.GetKeywordVectors();
            Assert.Equal(new[] { "invoice", "receipt" }, stored.Select(v => v.VectorId));
            Assert.Contains(stored[0].TermsWithScores, t => t.Term == "remittance");
            Assert.DoesNotContain(stored[1].TermsWithScores, t => t.Term == "again");

            var batch = await Digitized.PlainText("batch", receiptPage + "\n\n\n" + invoicePage);
            var found = await new VectorSpaceClassifier(vectors, s_types).ExtractDocumentTypes(batch.Document, new OperationContext("batch", CancellationToken.None));

            Assert.Equal(new[] { "receipt", "invoice" }, found.Select(d => d.DocumentTypeId));
            Assert.Equal(new[] { 0, 1 }, found.Select(d => d.DocumentBounds.StartPage));
            Assert.All(found, d => Assert.Equal(1, d.DocumentBounds.PageCount));
        }
    }
}
