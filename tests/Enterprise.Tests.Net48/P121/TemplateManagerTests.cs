extern alias P084;

using System;
using System.Collections;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P201;
using Enterprise.Tests.P313;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.DocumentModel;
using P084::UiPath.TorvaVio.Data.Extraction;
using P084::UiPath.TorvaVio.Data.Providers.Memory;
using P084::UiPath.TorvaVio.Data.Taxonomy;
using P084::UiPath.TorvaVio.PositionBasedExtraction.Storage;
using P084::UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using P084::UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers;
using UiPath.TorvaVio.ValidationStation.DTO.Customization;
using Xunit;
using Contracts = UiPath.DocumentProcessing.Contracts.Taxonomy;
using Texts = UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties.TemplateManager;

namespace Enterprise.Tests.P121
{
    public sealed class TemplateManagerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p121-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private static readonly (string, float, float)[] s_orderForm =
        {
            ("PURCHASE", 60, 40), ("ORDER", 280, 40), ("Supplier", 60, 120), ("Northwind", 260, 120),
            ("Delivery", 480, 40), ("Number", 60, 300), ("4711", 260, 300), ("Item", 60, 380), ("Bolts", 260, 380),
        };

        private static Contracts.Field Text(string id, string name) =>
            new Contracts.Field { FieldId = id, FieldName = name, Type = Contracts.FieldType.Text, Components = new Contracts.Field[0], SetValues = new string[0] };

        /// <summary>The user's taxonomy: a purchase order with a number and a table of items.</summary>
        private static Contracts.DocumentTaxonomy Taxonomy() => new Contracts.DocumentTaxonomy
        {
            DataContractVersion = "1.0",
            DocumentTypes = new[]
            {
                new Contracts.DocumentType
                {
                    DocumentTypeId = "Orders.Purchasing.PurchaseOrder", Name = "PurchaseOrder", Group = "Orders", Category = "Purchasing",
                    TypeField = new Contracts.TypeField { FieldId = "Orders.Purchasing.PurchaseOrder.Type", FieldName = "Type" },
                    Fields = new[]
                    {
                        Text("Orders.Purchasing.PurchaseOrder.Number", "Number"),
                        new Contracts.Field
                        {
                            FieldId = "Orders.Purchasing.PurchaseOrder.Items", FieldName = "Items", Type = Contracts.FieldType.Table, SetValues = new string[0],
                            Components = new[] { Text("Orders.Purchasing.PurchaseOrder.Items.Name", "Name") },
                        },
                    },
                },
            },
            Groups = new[] { new Contracts.DocumentGroup { Name = "Orders", Categories = new[] { "Purchasing" } } },
            SupportedLanguages = new Contracts.LanguageInfo[0],
        };

        private static (double, double, double, double) At(Box box) => (box.Top, box.Left, box.Width, box.Height);

        private static Box Around(TokenizedPage page, string word)
        {
            var box = page.GetWordsInSections().Single(w => w.Text == word).Box;
            return Box.CreateUnchecked(box.Top - 2, box.Left - 2, box.Width + 4, box.Height + 4);
        }

        /// <summary>A template as the manager stores it: five matching words, a field box and a one-row table.</summary>
        private static FormTemplate OrderTemplate(TokenizedDocument document)
        {
            var page = document.Pages[0];
            var evidence = page.GetWordsInSections().Take(5).Select(w => new TokenTemplate(w.Text, w.Box)).ToImmutableArray();
            var field = new FieldTemplate("Orders.Purchasing.PurchaseOrder.Number", Around(page, "4711"));
            var table = new TableTemplate("Orders.Purchasing.PurchaseOrder.Items",
                ImmutableArray.Create(new TableHeaderTemplate("Orders.Purchasing.PurchaseOrder.Items.Name", Around(page, "Item"))),
                ImmutableArray.Create(new TableCellTemplate(0, 0, Around(page, "Bolts"))));
            var pageTemplate = new PageTemplate(evidence, ImmutableArray.Create(field), ImmutableArray.Create(table), 0, page.Size, 0);
            return new FormTemplate("Orders.Purchasing.PurchaseOrder", "po-form", "Purchase order", ".png", ImmutableArray.Create(pageTemplate));
        }

        private static async Task<TokenizedDocument> Scan() =>
            await Digitized.Digitize(await Digitized.WhitePng("order", 850, 450), new WordsOcrEngine(s_orderForm));

        [Fact]
        public async Task A_template_opens_in_the_validation_station_and_its_edited_results_come_back_as_template_pages()
        {
            var document = await Scan();
            var template = OrderTemplate(document);
            var taxonomy = TaxonomyHelper.CreateTemplateManagerTaxonomy(Taxonomy(), "orders.purchasing.purchaseorder", document.Pages.Length);

            var result = TemplateMapper.MapTemplateToExtractionResult(template, document, taxonomy);

            var fields = result.ResultsDocument.Fields;
            Assert.Equal(new[] { "MatchingInfo_Page_1", "Orders.Purchasing.PurchaseOrder.Number", "Orders.Purchasing.PurchaseOrder.Items" },
                fields.Select(f => f.FieldId));
            var evidence = fields[0].Values.Single();
            Assert.Equal(string.Join(" ", template.Pages[0].Evidence.Select(e => e.Text)), evidence.Value);
            Assert.Equal(5, evidence.Reference.Tokens.Single().Boxes.Length);
            var number = fields[1].Values.Single();
            Assert.Equal(Texts.CustomSelection, number.Value);
            Assert.Equal(At(template.Pages[0].Fields[0].Box), At(number.Reference.Tokens.Single().Boxes.Single()));
            var table = fields[2].Values.Single();
            Assert.Equal(new[] { "Orders.Purchasing.PurchaseOrder.Items.Header", "Orders.Purchasing.PurchaseOrder.Items.Body" }, table.Components.Select(c => c.FieldId));
            var cell = result.GetTableFieldValue("Orders.Purchasing.PurchaseOrder.Items", 0).Single().Single();
            Assert.Equal("Orders.Purchasing.PurchaseOrder.Items.Name", cell.ColumnId);

            var pages = ExtractionResultsMapper.MapExtractionResultToTemplatePages(document, result);

            var page = pages.Single();
            Assert.Equal(template.Pages[0].Evidence.Select(e => e.Text), page.Evidence.Select(e => e.Text));
            Assert.Equal(At(template.Pages[0].Fields.Single().Box), At(page.Fields.Single().Box));
            Assert.Equal(At(template.Pages[0].Tables[0].Headers.Single().Box), At(page.Tables.Single().Headers.Single().Box));
            Assert.Equal(At(template.Pages[0].Tables[0].Cells.Single().Box), At(page.Tables.Single().Cells.Single().Box));

            fields[0].Values = new ResultsValue[0];
            Assert.Throws<InvalidOperationException>(() => ExtractionResultsMapper.MapExtractionResultToTemplatePages(document, result));
        }

        [Fact]
        public async Task A_table_with_headers_and_no_cells_opens_with_its_headers_and_no_rows()
        {
            var document = await Scan();
            var template = OrderTemplate(document);
            var page = template.Pages[0];
            var noCells = new PageTemplate(page.Evidence, page.Fields,
                ImmutableArray.Create(new TableTemplate(page.Tables[0].FieldId, page.Tables[0].Headers, ImmutableArray<TableCellTemplate>.Empty)), 0, page.Size, 0);
            var taxonomy = TaxonomyHelper.CreateTemplateManagerTaxonomy(Taxonomy(), "Orders.Purchasing.PurchaseOrder", 1);

            var result = TemplateMapper.MapTemplateToExtractionResult(
                new FormTemplate(template.DocumentTypeId, template.FormId, template.FormName, template.OriginalFileExtension, ImmutableArray.Create(noCells)), document, taxonomy);

            var table = result.ResultsDocument.Fields.Single(f => f.FieldType == Contracts.FieldType.Table).Values.Single();
            Assert.Equal("Orders.Purchasing.PurchaseOrder.Items.Name", table.Components[0].Values.Single().Components.Single().FieldId);
            Assert.Empty(table.Components[1].Values);
            Assert.False(table.Components[1].IsMissing);
        }

        [Fact]
        public void The_manager_taxonomy_puts_a_matching_info_field_per_page_before_the_fields_made_text()
        {
            var taxonomy = TaxonomyHelper.CreateTemplateManagerTaxonomy(Taxonomy(), "ORDERS.PURCHASING.PURCHASEORDER", 2);

            var type = taxonomy.DocumentTypes.Single();
            Assert.Equal(new[] { "MatchingInfo_Page_1", "MatchingInfo_Page_2", "Orders.Purchasing.PurchaseOrder.Number", "Orders.Purchasing.PurchaseOrder.Items" },
                type.Fields.Select(f => f.FieldId));
            Assert.True(type.Fields[2].IsMultiValue);
            Assert.Equal(Contracts.FieldType.Table, type.Fields[3].Type);
            Assert.False(type.Fields[3].Components.Single().IsMultiValue);
            Assert.All(type.Fields, f => Assert.Equal("RequiresReference", f.Metadata.Single().Key));
            Assert.Throws<InvalidOperationException>(() => TaxonomyHelper.CreateTemplateManagerTaxonomy(Taxonomy(), "Invoice", 1));
        }

        private static TokenizedDocument WithRotatedSections(TokenizedDocument document)
        {
            var page = document.Pages[0];
            var sections = page.Sections.Select(s => new TokenizedPageSection(s.WordGroups, s.Type, s.Language, s.Length, s.IndexInText, Rotation.CCW90)).ToImmutableArray();
            var rotated = new TokenizedPage(page.PageIndex, page.Size, sections, page.ProcessingSource, page.TextLength, page.IndexInText, page.SkewAngle);
            return new TokenizedDocument(document.DocumentId, document.ContentType, document.Length, ImmutableArray.Create(rotated));
        }

        [Fact]
        public async Task A_submission_needs_five_unrotated_matching_words_on_page_one()
        {
            var document = await Scan();
            var taxonomy = TaxonomyHelper.CreateTemplateManagerTaxonomy(Taxonomy(), "Orders.Purchasing.PurchaseOrder", 1);
            var result = TemplateMapper.MapTemplateToExtractionResult(OrderTemplate(document), document, taxonomy);

            Task<string> Submit(TokenizedDocument dom, ExtractionResult submitted)
            {
                var store = new MemoryContentProvider(null, result.Map(), null, dom, "");
                var provider = new TemplateManagerDataProvider(store, new MemoryTaxonomyProvider(TaxonomyContractMapper.Map(taxonomy)));
                return provider.SubmitExtractedData(new OperationContext("order", CancellationToken.None), submitted)
                    .ContinueWith(t => t.Result.IsSuccessful ? null : t.Result.ErrorMessage);
            }

            Assert.Null(await Submit(document, result));
            Assert.Equal(string.Format(Texts.MatchingInfoContainsRotatedWords, 1, 90), await Submit(WithRotatedSections(document), result));

            var evidenceTokens = result.ResultsDocument.Fields[0].Values[0].Reference.Tokens[0];
            evidenceTokens.Boxes = evidenceTokens.Boxes.Take(3).ToArray();
            Assert.Equal(string.Format(Texts.NotEnoughTokensInEvidence, 1, 5), await Submit(document, result));

            result.ResultsDocument.Fields[0].Values = new ResultsValue[0];
            result.ResultsDocument.Fields[0].DataSource = ResultsDataSource.Missing;
            Assert.Equal(string.Format(Texts.MatchingInfoForPage1IsMandatory, 5), await Submit(document, result));
        }

        [Fact]
        public async Task Matching_info_takes_words_only_and_the_other_fields_words_or_an_area()
        {
            var document = await Scan();
            var taxonomy = TaxonomyHelper.CreateTemplateManagerTaxonomy(Taxonomy(), "Orders.Purchasing.PurchaseOrder", 1);
            var result = TemplateMapper.MapTemplateToExtractionResult(OrderTemplate(document), document, taxonomy);
            var store = new MemoryContentProvider(null, result.Map(), null, document, "");

            var info = await new TemplateManagerCustomizationsProvider(store, new MemoryTaxonomyProvider(TaxonomyContractMapper.Map(taxonomy)))
                .GetCustomizationInfo(new OperationContext("order", CancellationToken.None));

            var fields = info.DocumentTypeCustomizations.Single().FieldCustomizations;
            Assert.Equal(new[] { EditReferenceCapabilities.Tokens }, fields.Single(f => f.FieldId == "MatchingInfo_Page_1").EditReferenceCapabilities);
            Assert.Equal(new[] { EditReferenceCapabilities.Tokens, EditReferenceCapabilities.Area },
                fields.Single(f => f.FieldId == "Orders.Purchasing.PurchaseOrder.Number").EditReferenceCapabilities);
            Assert.True(info.HelpCustomization.ShowExplanationOnStartup);
            Assert.True(info.FeatureCustomization.DisableLanguageSelection);
        }

        private (FormTemplateStorage Storage, FileTaxonomyProvider Taxonomy) Store(string name)
        {
            var folder = Path.Combine(_folder, name);
            return (new FormTemplateStorage(folder, "persistence-" + name, new PersistedTemplates()), new FileTaxonomyProvider(Path.Combine(folder, "taxonomy.json")));
        }

        [Fact]
        public void The_light_theme_that_the_start_merges_is_compiled_at_the_address_it_is_loaded_from()
        {
            // CustomThemeBehavior loads pack://application:,,,/UiPath.TorvaVio.WPF;component/Theme/LightThemeColors.xaml.
            var assembly = typeof(UiPath.TorvaVio.WPF.Theme.ApplicationThemeService).Assembly;
            using var reader = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"));

            Assert.Contains("theme/lightthemecolors.baml", reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
        }

        [Fact]
        public async Task The_manager_lists_each_document_type_with_its_templates_and_settings()
        {
            var (storage, taxonomy) = Store("list");
            taxonomy.SaveTaxonomy(Taxonomy());
            await storage.CreateTemplate(OrderTemplate(await Scan()).WithDocumentTypeId("ORDERS.PURCHASING.PURCHASEORDER"));
            storage.SaveBooleanSynonyms("Orders.Purchasing.PurchaseOrder", true, new[] { "Approved" });

            var types = await new TemplateInfoProvider(storage, taxonomy).GetTemplates();

            var order = types.Single(t => t.DocumentTypeId == "Orders.Purchasing.PurchaseOrder");
            var listed = order.Templates.Single();
            Assert.Equal(("po-form", "Purchase order", false), (listed.FormId, listed.FormName, listed.HasOriginalFiles));
            Assert.Equal(new[] { "Approved" }, order.SynonymsForBooleanYes);
            Assert.Empty(order.SignatureFieldsIds);
        }

        [Fact]
        public async Task Exported_templates_are_imported_with_their_document_type_into_another_store()
        {
            var document = await Scan();
            var (source, sourceTaxonomy) = Store("source");
            var (target, targetTaxonomy) = Store("target");
            sourceTaxonomy.SaveTaxonomy(Taxonomy());
            await source.CreateTemplate(OrderTemplate(document));
            var zip = Path.Combine(_folder, "export.zip");

            await new ExportService(source, sourceTaxonomy).Export(new[] { "PO-FORM" }, zip, false, CancellationToken.None);
            var import = new ImportService(target, targetTaxonomy);
            var package = await import.PrepareToImport(zip, CancellationToken.None);
            Assert.True(package.IsValid, package.ErrorMessage);
            await import.Import(package, false, CancellationToken.None);

            var imported = await target.GetTemplate("po-form");
            Assert.Equal("Purchase order", imported.FormName);
            Assert.Equal(At(OrderTemplate(document).Pages[0].Fields.Single().Box), At(imported.Pages[0].Fields.Single().Box));
            var types = (await targetTaxonomy.LoadDocumentTaxonomyAsync(CancellationToken.None)).DocumentTypes;
            Assert.Contains(types, t => t.DocumentTypeId == "Orders.Purchasing.PurchaseOrder");

            var broken = Path.Combine(_folder, "broken.zip");
            using (var archive = ZipFile.Open(broken, ZipArchiveMode.Create))
                archive.CreateEntry("VersionInfo.txt");
            var refused = await import.PrepareToImport(broken, CancellationToken.None);
            Assert.False(refused.IsValid);
            Assert.Equal(string.Format(Texts.Import_MissingFile, "taxonomy.json"), refused.ErrorMessage);
        }

        [Fact]
        public async Task A_package_that_another_program_has_open_for_reading_is_imported()
        {
            var (source, sourceTaxonomy) = Store("source");
            var (target, targetTaxonomy) = Store("target");
            sourceTaxonomy.SaveTaxonomy(Taxonomy());
            await source.CreateTemplate(OrderTemplate(await Scan()));
            var zip = Path.Combine(_folder, "export.zip");
            await new ExportService(source, sourceTaxonomy).Export(new[] { "po-form" }, zip, false, CancellationToken.None);

            var import = new ImportService(target, targetTaxonomy);
            using (new FileStream(zip, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var package = await import.PrepareToImport(zip, CancellationToken.None);
                Assert.True(package.IsValid, package.ErrorMessage);
                await import.Import(package, false, CancellationToken.None);
            }

            Assert.Equal("Purchase order", (await target.GetTemplate("po-form")).FormName);
        }
    }
}
