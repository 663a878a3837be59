using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;
using Search.Contracts.Public;
using UiPath.FromInterop.Constants;
using WpfHook.Scraping.FullText;
using WpfHook.Scraping.Text;
using Xunit;

namespace Enterprise.Tests.P113
{
    // The full-text scraper's walk type-tests WPF controls, which Mono doesn't have; the object
    // scraper and the table dump that the walk hands tables to run here.
    public class ScrapingTests
    {
        public enum Kind { Small, Large }
        public class WithFields { public string Name = "box"; public int Count = 3; public bool Flag = true; public Kind Size = Kind.Large; public string Ignored { get { return "prop"; } } }
        public class WithProperties { public string Name { get { return "row"; } } public double Width { get { return 1.5; } } public WithFields Nested { get { return new WithFields(); } } }

        [Fact]
        public void ObjectScraperJoinsPublicFieldsBeforePropertiesOneLevelDown()
        {
            var scraper = new ObjectTextScraper();

            Assert.Equal("box 3 Large", scraper.ScrapeObject(new WithFields()));
            // Properties are read when there are no public fields; the nested object is below the depth.
            Assert.Equal("row 1.5", scraper.ScrapeObject(new WithProperties()));
            Assert.Equal("plain", scraper.ScrapeObject("plain"));
            Assert.Equal("", scraper.ScrapeObject(null));
        }

        class Table : IElement
        {
            public bool Virtualized;
            public int Rows = 2, Cols = 2;
            public object Real { get { return this; } }
            public bool IsZero() { return false; }
            public bool HasEnabledVirtualization() { return Virtualized; }
            public void GetTableRealizationInfo(out int minRowIdx, out int maxRowIdx, out int minColIdx, out int maxColIdx) { minRowIdx = 1; maxRowIdx = 1; minColIdx = 1; maxColIdx = 1; }
            public void GetTableInfo(out int rowCount, out int colCount) { rowCount = Rows; colCount = Cols; }
            public object GetTableColumnHeader(int colIdx) { return "H" + colIdx; }
            public object GetTableRowHeader(int rowIdx) { return rowIdx == 0 ? "R0" : null; }
            public object GetTableCell(int rowIdx, int colIdx) { return rowIdx == 1 && colIdx == 0 ? "" : "c" + rowIdx + colIdx; }
            public bool IsTable() { return true; }
            public bool GetAttributeValue(string name, out string value) { value = null; return false; }
            public bool GetAttributeValue(string name, out long value) { value = -1; return false; }
            public bool SetAttributeValue(string name, string value) { return false; }
            public bool SetAttributeValue(string name, long value) { return false; }
            public bool IsNumberAttribute(string attrName) { return false; }
            public bool IsSelectorAttribute(string attrName) { return false; }
            public ReadOnlyCollection<string> GetPossibleAttributes() { return null; }
            public int GetChildrenCount() { return 0; }
            public IElement[] GetChildren() { return new IElement[0]; }
            public IElement GetParent() { return null; }
            public string[] GetTableColumnHeaders() { return null; }
            public void TraverseTable(int minRowIdx, int maxRowIdx, int minColIdx, int maxColIdx, TableTraverseDelegate callback) { }
            public bool IsTree() { return false; }
            public List<TreeNode> GetTreeNodes() { return null; }
            public bool IsVisible() { return true; }
            public bool IsContainer() { return false; }
            public bool IsVirtual() { return false; }
            public bool IsPurposeFulfilled(UiElementPurpose purpose) { return false; }
            public bool Equals(IElement other) { return ReferenceEquals(this, other); }
        }

        static string DumpTable(Table table, string before = "")
        {
            var scraper = new FullTextScraper(5, 5, new ObjectTextScraper());
            var sb = new StringBuilder(before);
            typeof(FullTextScraper).GetMethod("DumpTable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scraper, new object[] { table, sb });
            return sb.ToString();
        }

        [Fact]
        public void TableDumpWritesHeadersThenRowsWithTheirRowHeaderTabSeparated()
        {
            // Empty cells get no tab: row 1's empty first cell shifts its second one left.
            Assert.Equal("text\r\nH0\tH1\r\nR0\tc00\tc01\r\nc11\r\n", DumpTable(new Table(), "text"));
        }

        [Fact]
        public void VirtualizedTableDumpsOnlyTheRealisedRangeAndAnEmptyTableNothing()
        {
            Assert.Equal("H1\r\nc11\r\n", DumpTable(new Table { Virtualized = true }));
            Assert.Equal("", DumpTable(new Table { Rows = 0 }));
        }
    }
}
