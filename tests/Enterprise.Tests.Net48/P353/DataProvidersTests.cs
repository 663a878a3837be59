extern alias P084;

using System;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P313;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.DocumentModel;
using P084::UiPath.TorvaVio.Data.Extraction;
using P084::UiPath.TorvaVio.Data.Providers;
using P084::UiPath.TorvaVio.Data.Skewing;
using P084::UiPath.TorvaVio.Data.StringSearch;
using P084::UiPath.TorvaVio.Data.Taxonomy;
using P084::UiPath.TorvaVio.Data.Utils;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.Utils;
using Xunit;
using Contracts = UiPath.DocumentProcessing.Contracts.Taxonomy;
using Results = UiPath.DocumentProcessing.Contracts.Results;

namespace Enterprise.Tests.P353
{
    public sealed class DataProvidersTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "p353-" + Guid.NewGuid().ToString("N"));

        public DataProvidersTests() => Directory.CreateDirectory(_root);

        public void Dispose() => Directory.Delete(_root, true);

        private static OperationContext Context(string id) => new OperationContext(id, CancellationToken.None);

        internal static Contracts.DocumentTaxonomy ContractTaxonomy() => new Contracts.DocumentTaxonomy
        {
            DocumentTypes = new[]
            {
                new Contracts.DocumentType
                {
                    DocumentTypeId = "finance.bills.invoice", Group = "Finance", Category = "Bills", Name = "Invoice",
                    TypeField = new Contracts.TypeField { FieldId = "finance.bills.invoice.type", FieldName = "Type" },
                    Fields = new[] { new Contracts.Field { FieldId = "finance.bills.invoice.total", FieldName = "Total", Type = Contracts.FieldType.Number, Components = new Contracts.Field[0], SetValues = new string[0] } },
                },
                new Contracts.DocumentType
                {
                    DocumentTypeId = "hr.forms.leave", Group = "HR", Category = "Forms", Name = "Leave request",
                    TypeField = new Contracts.TypeField { FieldId = "hr.forms.leave.type", FieldName = "Type" },
                    Fields = new Contracts.Field[0],
                },
            },
            Groups = new[]
            {
                new Contracts.DocumentGroup { Name = "Finance", Categories = new[] { "Bills", "Receipts" } },
                new Contracts.DocumentGroup { Name = "HR", Categories = new[] { "Forms" } },
            },
            SupportedLanguages = new[] { new Contracts.LanguageInfo { Name = "English", Code = "eng" } },
        };

        [Fact]
        public async Task The_optimized_pdf_takes_the_place_of_the_original_for_every_reader()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_root, "doc1")).FullName;
            File.WriteAllText(Path.Combine(folder, "doc1.Original.txt"), "original text");
            var store = new LocalContentProvider(_root);
            var info = new DocumentInfoProvider(store, new LocalTaxonomyProvider(Path.Combine(_root, "unused.json")));

            var original = await store.GetOriginal(Context("doc1"));
            Assert.Equal("text/plain", original.ContentType);
            Assert.Equal("data:text/plain;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes("original text")), await info.GetFormattedData(Context("doc1")));
            Assert.False(store.HasOptimizedPdf(Context("doc1")));

            var pdf = await Content.CreateContentFromStreamAsync(Context("doc1"), new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4 optimized")), "application/pdf");
            await store.StoreOptimizedPdf(pdf, Context("doc1"));

            Assert.True(store.HasOptimizedPdf(Context("doc1")));
            Assert.True(File.Exists(Path.Combine(folder, "doc1.Original.txt")));
            Assert.Equal("data:application/pdf;base64," + Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4 optimized")), await info.GetFormattedData(Context("doc1")));
        }

        private sealed class ChunkedStream : MemoryStream
        {
            public ChunkedStream(byte[] data) : base(data) { }
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 4));
        }

        [Fact]
        public async Task A_stream_that_gives_its_bytes_in_chunks_is_stored_whole()
        {
            var bytes = Encoding.ASCII.GetBytes("%PDF-1.4 read in chunks");

            var pdf = await Content.CreateContentFromStreamAsync(Context("doc1"), new ChunkedStream(bytes), "application/pdf");

            Assert.Equal("data:application/pdf;base64," + Convert.ToBase64String(bytes), await DocumentInfoProvider.CreateDataUri(pdf));
        }

        [Fact]
        public async Task Stored_results_are_read_back_and_a_shorter_save_replaces_a_longer_one()
        {
            var store = new LocalContentProvider(_root);
            var classification = new ClassifierResult(new[] { new Results.ClassificationResult { DocumentTypeId = "finance.bills.invoice", DocumentId = "doc2", Confidence = 0.8f } });
            await store.StoreClassifierResults(classification, Context("doc2"));
            await store.StoreExceptionReport(new ExceptionReport { DocumentId = "doc2", Reason = "blurred scan" }, Context("doc2"));
            await store.StoreCustomSerializedData("{\"a\":\"a much longer first value\"}", Context("doc2"));
            await store.StoreCustomSerializedData("{}", Context("doc2"));

            var read = await store.GetClassifierResults(Context("doc2"));
            Assert.Equal("finance.bills.invoice", Assert.Single(read.Classifications).DocumentTypeId);
            Assert.Equal(0.8f, read.Classifications[0].Confidence);
            Assert.Equal("blurred scan", (await store.GetExceptionReport(Context("doc2"))).Reason);
            Assert.Equal("{}", await store.GetCustomSerializedData(Context("doc2")));
            Assert.True(File.Exists(Path.Combine(_root, "doc2", "doc2.ClassifierResults.json")));
        }

        [Fact]
        public async Task A_stored_document_model_and_text_are_read_back_as_the_digitizer_made_them()
        {
            var (document, text) = await Digitized.PlainText("doc3", "Invoice number 42\nTotal 100\n\n\nSecond page");
            var folder = Directory.CreateDirectory(Path.Combine(_root, "doc3")).FullName;
            using (var stream = File.Create(Path.Combine(folder, "doc3.SimpleDom.json")))
                SerializationUtils.Serialize(stream, DocumentModelMapper.MapDocument(document));
            File.WriteAllText(Path.Combine(folder, "doc3.Text.txt"), text);

            var store = new LocalContentProvider(_root);
            var read = await store.GetDom(Context("doc3"));
            Assert.Equal(document.Length, read.Length);
            Assert.Equal(document.Pages.Length, read.Pages.Length);
            var expected = document.Pages.SelectMany(p => p.GetWordsInSections()).Select(w => (w.Text, w.IndexInText)).ToArray();
            Assert.Equal(expected, read.Pages.SelectMany(p => p.GetWordsInSections()).Select(w => (w.Text, w.IndexInText)).ToArray());
            Assert.Equal(text, await store.GetText(Context("doc3")));

            var info = new DocumentInfoProvider(store, new LocalTaxonomyProvider(Path.Combine(_root, "unused.json")));
            var dom = await info.GetDom(Context("doc3"));
            Assert.Equal("doc3", dom.DocumentId);
            Assert.Equal(2, dom.Pages.Length);
        }

        [Fact]
        public async Task The_local_taxonomy_is_read_from_its_file_once_and_given_back_as_the_contract()
        {
            var path = Path.Combine(_root, "taxonomy.json");
            File.WriteAllText(path, ContractTaxonomy().Serialize());
            var provider = new LocalTaxonomyProvider(path);

            var taxonomy = await provider.GetDocumentTaxonomy(Context("x"));
            Assert.Equal(new[] { "finance.bills.invoice", "hr.forms.leave" }, taxonomy.DocumentTypes.Select(t => t.DocumentTypeId));
            Assert.Equal("Total", taxonomy.FindDocumentType("finance.bills.invoice").Fields.Single().FieldName);

            File.Delete(path);
            Assert.Same(taxonomy, await provider.GetDocumentTaxonomy(Context("x")));

            var contract = await new DocumentInfoProvider(new LocalContentProvider(_root), provider).GetTaxonomy(Context("x"));
            Assert.Equal(new[] { "Bills", "Receipts" }, contract.Groups.Single(g => g.Name == "Finance").Categories);
            Assert.Equal("finance.bills.invoice.total", contract.GetFields("finance.bills.invoice").Single().FieldId);
        }

        [Fact]
        public async Task An_exported_taxonomy_holds_only_the_chosen_types_with_their_groups_and_categories()
        {
            var taxonomy = TaxonomyContractMapper.Map(ContractTaxonomy());
            var zip = new MemoryStream();
            using (var session = new ArchiveSession(zip, ZipArchiveMode.Create))
            {
                await session.WriteTaxonomy("export\\taxonomy.json", taxonomy, new[] { "FINANCE.BILLS.INVOICE" });
                await session.WriteTextFile("readme.txt", "exported");
            }

            using (var session = new ArchiveSession(new MemoryStream(zip.ToArray()), ZipArchiveMode.Read))
            {
                var imported = await session.GetTaxonomy("EXPORT/taxonomy.json");
                Assert.Equal("finance.bills.invoice", imported.DocumentTypes.Single().DocumentTypeId);
                var group = imported.Groups.Single();
                Assert.Equal("Finance", group.Name);
                Assert.Equal(new[] { "Bills" }, group.Categories);
                Assert.Equal("exported", await session.GetFileContent("readme.txt"));
                await Assert.ThrowsAsync<FileNotFoundException>(() => session.GetFileContent("missing.txt"));
                await Assert.ThrowsAsync<ArgumentException>(() => session.WriteTextFile("other.txt", "x"));
            }
        }

        [Fact]
        public async Task Deskewed_words_map_back_to_where_they_were_on_the_skewed_page()
        {
            var page = (await Digitized.PlainText("skew", "Invoice number 42\nTotal due today")).Document.Pages[0];
            var skewed = new TokenizedPage(page.PageIndex, page.Size, page.Sections, page.ProcessingSource, page.TextLength, page.IndexInText, 4f);
            var original = skewed.GetWordsInSections();

            using (var skew = new SkewService())
            {
                Assert.Throws<InvalidOperationException>(() => skew.Reskew(original, 0));
                var deskewed = skew.DeskewPages(new[] { skewed }).Single().GetWordsInSections();
                Assert.Throws<InvalidOperationException>(() => skew.DeskewPages(new[] { skewed }));

                Assert.Contains(deskewed.Zip(original, (d, o) => Math.Abs(d.Box.Top - o.Box.Top)), moved => moved > 0.1);
                var back = skew.Reskew(deskewed, 0);
                foreach (var (b, o) in back.Zip(original, (b, o) => (b, o)))
                {
                    Assert.Equal(o.Box.Left, b.Box.Left, 1);
                    Assert.Equal(o.Box.Top, b.Box.Top, 1);
                }
                Assert.Equal(page.Size.Width, skew.GetOriginalPageSize(0).Width, 1);
            }
        }

        [Fact]
        public async Task Scanned_words_are_found_with_a_few_misread_letters_whatever_their_case()
        {
            var content = await Digitized.WhitePng("fuzzy", 500, 200);
            var words = (await Digitized.Digitize(content, new WordsOcrEngine(("Northwind", 20, 20), ("Traders", 20, 80))))
                .Pages[0].GetWordsInSections();
            var finder = new FuzzyStringFinder();

            var typo = Assert.Single(finder.Search(words, "Nortwind", new StringSearchOptions(20, 20, false)));
            Assert.Equal("Northwind", typo.Word.Text);
            Assert.Equal(1, typo.Distance);
            Assert.Empty(finder.Search(words, "Southwind", new StringSearchOptions(10, 20, false)));

            Assert.Equal(0, Assert.Single(finder.SearchWithRemoveDuplicates(words, "TRADERS", new StringSearchOptions(10, 20, false))).Distance);
        }

        [Fact]
        public void A_table_column_that_is_itself_a_table_is_reported_by_id()
        {
            var contract = ContractTaxonomy();
            var items = new Contracts.Field
            {
                FieldId = "finance.bills.invoice.items", FieldName = "Items", Type = Contracts.FieldType.Table, SetValues = new string[0],
                Components = new[] { new Contracts.Field { FieldId = "finance.bills.invoice.items.nested", FieldName = "Nested", Type = Contracts.FieldType.Table, Components = new Contracts.Field[0], SetValues = new string[0] } },
            };
            contract.DocumentTypes[0].Fields = contract.DocumentTypes[0].Fields.Append(items).ToArray();
            var taxonomy = TaxonomyContractMapper.Map(contract);

            Assert.True(TaxonomyValidator.HasColumnsOfTypeTable(taxonomy.DocumentTypes, out var ids));
            Assert.Equal("finance.bills.invoice.items.nested", ids);
            Assert.False(TaxonomyValidator.HasColumnsOfTypeTable(TaxonomyContractMapper.Map(ContractTaxonomy()).DocumentTypes, out ids));
            Assert.Null(ids);
        }

        [Fact]
        public void A_data_point_turned_back_upright_keeps_the_unformatted_text_of_its_values()
        {
            var value = new ExtractedValue("12.50", "$12.50", ContentReference.Empty, ImmutableArray<DerivedField>.Empty, ImmutableArray<DataPoint>.Empty,
                0.9f, false, 0.8f, UiPath.DocumentProcessing.Contracts.Dom.TextType.Text);
            var point = new DataPoint("finance.bills.invoice.total", "Total", Contracts.FieldType.Number, false, false, Results.ResultsDataSource.Automatic, ImmutableArray.Create(value));

            var upright = point.DeRotate(UiPath.DocumentProcessing.Contracts.Dom.Rotation.CCW90, 0, Box.CreateSize(600, 800));

            Assert.Equal("$12.50", upright.Values.Single().UnformattedValue);
        }
    }
}
