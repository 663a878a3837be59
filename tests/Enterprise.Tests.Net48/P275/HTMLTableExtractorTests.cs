extern alias P084;

using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Js;
using Xunit;

namespace Enterprise.Tests.P275
{
    public class HTMLTableExtractorTests
    {
        [Fact]
        public void ExtractTable_TableWithoutRows_GivesAnEmptyTable()
        {
            var table = new WebElementData { ElementExtractionId = "s_1", Tag = "table" };

            var data = HTMLTableExtractor.ExtractTable(new DOMCache { Elements = new[] { table } }, table);

            Assert.Empty(data.Columns);
            Assert.Empty(data.Rows);
        }
    }
}
