extern alias P084;
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using P084::UiPath.TorvaVio.TaxonomyManager.Providers;
using P084::UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.TaxonomyManager.Host.Local.Modules;
using Xunit;

namespace Enterprise.Tests.P137
{
    /// <summary>
    /// The editor's window (WPF and the browser) doesn't run here; the module its page calls is
    /// tested over the taxonomy manager's own file store.
    /// </summary>
    public class TaxonomyManagerHostTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p137-" + Guid.NewGuid().ToString("N"));
        private string TaxonomyPath => Path.Combine(_folder, "taxonomy.json");

        public TaxonomyManagerHostTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        private TaxonomyModule Module() =>
            new TaxonomyModule(new TaxonomyInfoProvider(new TaxonomyEditor(new FileTaxonomyProvider(TaxonomyPath))), TaxonomyPath, null);

        [Fact]
        public void Groups_and_categories_edited_from_the_page_are_saved_to_the_taxonomy_file()
        {
            var module = Module();

            module.AddGroup("Finance");
            module.AddCategory("Finance", "Invoices");
            module.EditCategory("Finance", "Invoices", "Receipts");

            var groups = (JArray)JObject.Parse(module.GetTaxonomyInfo())["Groups"];
            var finance = groups.Single(g => (string)g["Name"] == "Finance");
            Assert.Equal(new[] { "Receipts" }, finance["Categories"].Select(c => (string)c));
            // A new module over the same file sees the change.
            Assert.Contains("Receipts", Module().GetTaxonomyInfo());

            module.DeleteGroup("Finance");
            Assert.DoesNotContain("Finance", Module().GetTaxonomyInfo());
        }

        [Fact]
        public void Metadata_names_the_taxonomy_file_and_empty_names_are_refused()
        {
            var module = Module();

            Assert.Equal(TaxonomyPath, (string)JObject.Parse(module.GetTaxonomyMetadata())["TaxonomyFilePath"]);
            Assert.ThrowsAny<ArgumentException>(() => module.AddGroup(""));
            Assert.ThrowsAny<ArgumentException>(() => module.AddCategory("Finance", ""));
            Assert.ThrowsAny<ArgumentException>(() => module.UpdateDocumentType(""));
        }
    }
}
