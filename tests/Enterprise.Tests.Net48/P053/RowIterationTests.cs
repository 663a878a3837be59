extern alias P053;

using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Moq;
using P053::UiPath.Excel;
using P053::UiPath.Excel.Contract;
using Xunit;

namespace Enterprise.Tests.P053
{
    // The rows that For Each Row hands its body: rows 1 to 5 of a sheet with some empty rows, under
    // each empty-row rule.
    public class RowIterationTests
    {
        private static List<string> Iterate(EmptyRowBehavior behavior, params int[] emptyRows)
        {
            var cells = new Mock<IWorkbookMetadataOperations>();
            cells.Setup(c => c.GetExcelMetadataForRange(It.IsAny<string>(), "Data", true, true)).Returns(new ExcelMetadata
            {
                Worksheet = "Data", Address = "A1:B5", RowStart = 1, NumberOfRows = 5, ColumnStart = 1, NumberOfColumns = 2,
            });
            var ranges = new Mock<IRangeOperations>();
            ranges.Setup(r => r.IsRangeEmpty(It.IsAny<string>())).Returns<string>(address => emptyRows.Contains(int.Parse(address.Substring(1, address.IndexOf(':') - 1))));
            ranges.Setup(r => r.IsRangeRowVisible("Data", It.IsAny<string>())).Returns(true);
            var workbook = new Mock<IExtendedWorkbook>();
            workbook.Setup(w => w.MetadataOperations).Returns(cells.Object);
            workbook.Setup(w => w.RangeOperations).Returns(ranges.Object);
            workbook.Setup(w => w.WorksheetOperations).Returns(new Mock<IWorksheetMetadataOperations>().Object);
            workbook.Setup(w => w.CurrentWorksheetName).Returns("Data");
            var factory = new Mock<IExtendedWorkbookFactory>();
            factory.Setup(f => f.Create(It.IsAny<bool>())).Returns(workbook.Object);
            var handle = new WorkbookQuickHandle(factory.Object);

            IEnumerator rows = new CurrentRowQuickHandle(handle.Sheet["Data"], behavior);
            var seen = new List<string>();
            while (rows.MoveNext())
            {
                seen.Add(((CurrentRowQuickHandle)rows).Address);
            }

            return seen;
        }

        [Fact]
        public void Empty_rows_are_skipped_processed_or_end_the_loop_as_the_rule_says()
        {
            Assert.Equal(new[] { "A1:B1", "A4:B4", "A5:B5" }, Iterate(EmptyRowBehavior.Skip, 2, 3));
            Assert.Equal(new[] { "A1:B1" }, Iterate(EmptyRowBehavior.Stop, 2, 3));
            Assert.Equal(new[] { "A1:B1", "A2:B2", "A3:B3", "A4:B4", "A5:B5" }, Iterate(EmptyRowBehavior.Process, 2, 3));
        }

        [Fact]
        public void The_loop_ends_after_three_empty_rows_in_a_row_and_goes_on_after_fewer()
        {
            Assert.Equal(new[] { "A1:B1", "A2:B2", "A3:B3", "A4:B4", "A5:B5" }, Iterate(EmptyRowBehavior.StopAfterThreeConsecutiveEmptyRows, 2, 3));
            Assert.Equal(new[] { "A1:B1", "A2:B2", "A3:B3", "A4:B4" }, Iterate(EmptyRowBehavior.StopAfterThreeConsecutiveEmptyRows, 2, 3, 4));
        }
    }
}
