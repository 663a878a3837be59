extern alias P084;

using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P353;
using P084::UiPath.TorvaVio.Data.Taxonomy;
using P084::UiPath.TorvaVio.TaxonomyManager.Providers;
using P084::UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.DocumentProcessing.Contracts.Data.Taxonomy;
using Xunit;
using Contracts = UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace Enterprise.Tests.P418
{
    /// <summary>
    /// The taxonomy manager as its host joins it: the info provider over the editor over the file
    /// provider. The file provider caches the taxonomy process-wide under its file's path until the
    /// file changes, so each test starts from its own file with that entry cleared, makes one edit and
    /// reads the file back uncached.
    /// </summary>
    public sealed class TaxonomyManagerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p418-" + Guid.NewGuid().ToString("N"));
        private readonly string _path;

        public TaxonomyManagerTests()
        {
            _path = Path.Combine(_folder, "DocumentProcessing", "taxonomy.json");
            ClearCachedTaxonomy();
        }

        public void Dispose()
        {
            ClearCachedTaxonomy();
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>Drops the file provider's entry for this test's file from the process-wide memory cache (System.Runtime.Caching, reached through the provider's own reference).</summary>
        private void ClearCachedTaxonomy()
        {
            var cacheType = Assembly.Load("System.Runtime.Caching, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").GetType("System.Runtime.Caching.MemoryCache");
            var cache = cacheType.GetProperty("Default").GetValue(null);
            cacheType.GetMethod("Remove", new[] { typeof(string), typeof(string) }).Invoke(cache, new object[] { "DocumentTaxonomy:" + Path.GetFullPath(_path), null });
        }

        private TaxonomyInfoProvider Manager(bool seeded = true)
        {
            var files = new FileTaxonomyProvider(_path);
            if (seeded)
                files.SaveTaxonomy(DataProvidersTests.ContractTaxonomy());
            return new TaxonomyInfoProvider(new TaxonomyEditor(files));
        }

        private Task<DocumentTaxonomy> Saved() => new FileTaxonomyProvider(_path).LoadDocumentTaxonomyAsync(CancellationToken.None);

        private static Contracts.DocumentType NewReceipt() => new Contracts.DocumentType
        {
            Group = "Finance", Category = "Receipts", Name = "Fuel receipt",
            TypeField = new Contracts.TypeField { FieldName = "Type" },
            Fields = new[]
            {
                new Contracts.Field { FieldName = "Station", Type = Contracts.FieldType.Text, Components = new Contracts.Field[0], SetValues = new string[0] },
                new Contracts.Field
                {
                    FieldName = "Lines", Type = Contracts.FieldType.Table, SetValues = new string[0],
                    Components = new[] { new Contracts.Field { FieldName = "Litres", Type = Contracts.FieldType.Number, Components = new Contracts.Field[0], SetValues = new string[0] } },
                },
            },
        };

        [Fact]
        public async Task A_missing_taxonomy_file_starts_empty_with_every_supported_language()
        {
            var info = await Manager(seeded: false).GetTaxonomyInfo(CancellationToken.None);

            Assert.True(File.Exists(_path));
            Assert.Empty(info.Groups);
            Assert.Empty(info.Taxonomy);
            Assert.DoesNotContain(Contracts.FieldType.Composite, info.ValueTypes);
            Assert.Contains(Contracts.FieldType.Table, info.ValueTypes);
            var languages = (await Saved()).SupportedLanguages;
            Assert.Equal("und", languages[0].Code);
            Assert.Contains(languages, l => l.Code == "eng");
        }

        [Fact]
        public async Task The_taxonomy_is_shown_by_group_and_category_with_each_types_fields()
        {
            var manager = Manager();
            var info = await manager.GetTaxonomyInfo(CancellationToken.None);
            Assert.Equal(new[] { "Finance", "HR" }, info.Taxonomy.Select(t => t.Group));
            Assert.Equal("Bills", info.Taxonomy[0].Categories.Single().Category);

            var field = Assert.Single(await manager.GetDocumentTypeFieldsInfo(CancellationToken.None));
            Assert.Equal("finance.bills.invoice.total", field.FieldId);
            Assert.Equal("Invoice", field.DocumentTypeName);
            Assert.Equal("Finance", field.DocumentGroup);
        }

        [Fact]
        public async Task A_new_document_type_gets_ids_from_its_group_category_and_names_and_is_saved()
        {
            var id = await Manager().UpdateDocumentType(NewReceipt(), CancellationToken.None);

            Assert.Equal("Finance.Receipts.Fuelreceipt", id);
            var saved = (await Saved()).FindDocumentType(id);
            Assert.Equal("Finance.Receipts.Fuelreceipt.Type", saved.TypeField.FieldId);
            Assert.Equal(new[] { "Finance.Receipts.Fuelreceipt.Station", "Finance.Receipts.Fuelreceipt.Lines" }, saved.Fields.Select(f => f.FieldId));
            Assert.Equal("Finance.Receipts.Fuelreceipt.Lines.Litres", saved.Fields[1].Components.Single().FieldId);
            Assert.Equal(3, (await Saved()).DocumentTypes.Length);
        }

        [Fact]
        public async Task A_document_type_is_refused_when_its_category_or_name_breaks_the_taxonomy_rules()
        {
            var manager = Manager();
            var unknownCategory = NewReceipt();
            unknownCategory.Category = "Taxes";
            Assert.Contains("group and category must already exist",
                (await Assert.ThrowsAsync<ArgumentException>(() => manager.UpdateDocumentType(unknownCategory, CancellationToken.None))).Message);

            var takenName = NewReceipt();
            takenName.Name = " invoice ";
            await Assert.ThrowsAsync<InvalidOperationException>(() => manager.UpdateDocumentType(takenName, CancellationToken.None));

            var typeFieldName = NewReceipt();
            typeFieldName.Fields[0].FieldName = "type";
            Assert.Contains("reserved type field",
                (await Assert.ThrowsAsync<ArgumentException>(() => manager.UpdateDocumentType(typeFieldName, CancellationToken.None))).Message);

            var multiValueTable = NewReceipt();
            multiValueTable.Fields[1].IsMultiValue = true;
            await Assert.ThrowsAsync<InvalidOperationException>(() => manager.UpdateDocumentType(multiValueTable, CancellationToken.None));

            Assert.Equal(2, (await Saved()).DocumentTypes.Length);
        }

        [Fact]
        public async Task A_group_with_document_types_cannot_be_deleted()
        {
            var error = await Assert.ThrowsAsync<InvalidDocumentTaxonomyException>(() => Manager().DeleteGroup("HR", CancellationToken.None));

            Assert.Equal(ErrorCodes.DocTaxonomy_CannotDeleteAssignedGroup, error.ErrorCode);
            Assert.Contains((await Saved()).Groups, g => g.Name == "HR");
        }

        [Fact]
        public async Task A_group_or_category_with_document_types_is_found_however_its_name_is_spelled()
        {
            await Assert.ThrowsAsync<InvalidDocumentTaxonomyException>(() => Manager().DeleteGroup("hr ", CancellationToken.None));
            await Assert.ThrowsAsync<InvalidDocumentTaxonomyException>(() => Manager().DeleteCategory(" finance", "BILLS", CancellationToken.None));

            var saved = await Saved();
            Assert.Contains(saved.Groups, g => g.Name == "HR");
            Assert.Contains("Bills", saved.Groups.Single(g => g.Name == "Finance").Categories);
        }

        [Fact]
        public async Task Each_taxonomy_file_is_cached_apart()
        {
            Manager();
            var other = new FileTaxonomyProvider(Path.Combine(_folder, "Other", "taxonomy.json"));

            Assert.Equal(2, (await new FileTaxonomyProvider(_path).GetCachedTaxonomyAsync(CancellationToken.None)).Groups.Length);
            Assert.Empty((await other.GetCachedTaxonomyAsync(CancellationToken.None)).Groups);
        }

        [Fact]
        public async Task Renaming_a_group_moves_its_document_types_and_keeps_groups_sorted()
        {
            await Manager().EditGroupName(" finance", "Accounts", CancellationToken.None);

            var saved = await Saved();
            Assert.Equal(new[] { "Accounts", "HR" }, saved.Groups.Select(g => g.Name));
            Assert.Equal("Accounts", saved.FindDocumentType("finance.bills.invoice").Group);
            Assert.Equal("HR", saved.FindDocumentType("hr.forms.leave").Group);
        }

        [Fact]
        public async Task Deleting_a_document_type_removes_it_and_an_unknown_id_is_refused()
        {
            var manager = Manager();
            await manager.DeleteDocumentType("HR.FORMS.LEAVE", CancellationToken.None);
            Assert.Equal(new[] { "finance.bills.invoice" }, (await Saved()).DocumentTypes.Select(t => t.DocumentTypeId));

            ClearCachedTaxonomy();
            await Assert.ThrowsAsync<ArgumentException>(() => manager.DeleteDocumentType("hr.forms.leave", CancellationToken.None));
        }

        [Fact]
        public void Group_and_category_names_are_unique_ignoring_case_and_spaces_and_kept_sorted()
        {
            var groups = ImmutableArray.Create(new DocumentGroup("Finance", ImmutableArray.Create("Bills")), new DocumentGroup("HR", ImmutableArray<string>.Empty));

            Assert.Throws<ArgumentException>(() => DocumentGroupUpdater.AddGroup(groups, " finance "));
            Assert.Equal(new[] { "Archive", "Finance", "HR" }, DocumentGroupUpdater.AddGroup(groups, "Archive").Select(g => g.Name));

            Assert.Throws<ArgumentException>(() => DocumentGroupUpdater.AddCategory(groups, "Finance", "BILLS"));
            Assert.Equal(new[] { "Bills", "Assets" }.OrderBy(c => c), DocumentGroupUpdater.AddCategory(groups, "finance", "Assets")[0].Categories);
            Assert.Throws<InvalidOperationException>(() => DocumentGroupUpdater.AddCategory(groups, "Legal", "Contracts"));
            Assert.Equal(new[] { "Invoices" }, DocumentGroupUpdater.EditCategory(groups, "Finance", " bills", "Invoices")[0].Categories);
            Assert.Throws<ArgumentException>(() => DocumentGroupUpdater.EditCategory(groups, "Finance", "Taxes", "Invoices"));
            Assert.Throws<ArgumentException>(() => DocumentGroupUpdater.DeleteCategory(groups, "HR", "Forms"));
            Assert.Empty(DocumentGroupUpdater.DeleteCategory(groups, "Finance", " bills")[0].Categories);
        }
    }
}
