extern alias P084;

using System;
using System.IO;
using System.Linq;
using Moq;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.Contracts;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>Source or target forms loaded from files: a CSV file as one table, a JSON file as a saved schema.</summary>
    public class ExternalSchemaLoaderTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "P275-" + Guid.NewGuid().ToString("N"));
        private readonly Mock<IFileSystemService> _files = new Mock<IFileSystemService>();

        public ExternalSchemaLoaderTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void TryLoadSchemaFromCsv_MakesOneTableOfTheRowsUnderTheHeader()
        {
            var path = Write("orders.csv", "Item,Qty\n\"Bolt, M6\",10\nNut,20\n");

            Assert.True(Loader().TryLoadSchemaFromCsv(path, out var schema));

            Assert.Equal(DetectionType.Excel, schema.Technology);
            var table = Assert.Single(schema.Tables);
            Assert.Equal(new[] { "Item", "Qty" }, table.GetColumns());
            Assert.Equal(new[] { "Bolt, M6", "10", "Nut", "20" }, table.GetRows().SelectMany(r => r.Select(c => c.Value)));
        }

        [Fact]
        public void TryLoadSchemaFromCsv_RefusesHeaderOnlyMissingAndRaggedFiles()
        {
            Assert.False(Loader().TryLoadSchemaFromCsv(Write("empty.csv", "Item,Qty\n"), out _));
            Assert.False(Loader().TryLoadSchemaFromCsv(" ", out _));
            Assert.False(Loader().TryLoadSchemaFromCsv(Path.Combine(_folder, "none.csv"), out _));
            Assert.False(Loader().TryLoadSchemaFromCsv(Write("ragged.csv", "Item\nBolt,10\n"), out var schema));
            Assert.Null(schema);
        }

        [Fact]
        public void TryLoadSchemaFromJson_ReadsASavedSchemaThroughTheFileSystemService()
        {
            var saved = Newtonsoft.Json.JsonConvert.SerializeObject(SchemaMatchingTests.Form("Name", "City"));
            _files.Setup(f => f.TryReadAllText("form.json", out saved)).Returns(true);
            var broken = "{ not json";
            _files.Setup(f => f.TryReadAllText("broken.json", out broken)).Returns(true);

            Assert.True(Loader().TryLoadSchemaFromJson("form.json", out var schema));
            Assert.Equal(new[] { "Name", "City" }, schema.PlainElements.Select(e => e.Key));
            Assert.Equal(DetectionType.Pdf, schema.Technology);
            Assert.False(Loader().TryLoadSchemaFromJson("broken.json", out _));
            Assert.False(Loader().TryLoadSchemaFromJson("missing.json", out _));
        }

        private ExternalSchemaLoader Loader() => new ExternalSchemaLoader(_files.Object, new TelemetryServiceNoImpl());

        private string Write(string name, string content)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, content);
            return path;
        }
    }
}
