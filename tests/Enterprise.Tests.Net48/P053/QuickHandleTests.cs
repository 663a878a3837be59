extern alias P053;

using System;
using Moq;
using P053::UiPath.Excel;
using P053::UiPath.Excel.Activities.QuickHandle;
using P053::UiPath.Excel.Contract;
using Xunit;

namespace Enterprise.Tests.P053
{
    // System.Activities doesn't load under Mono: the activities' runs are followed through the code.
    // What they run on is tested here: the workbook handle that the Excel scope hands its children,
    // its sheets and cells, and the cell values that the cell activities read and write.
    public class QuickHandleTests
    {
        private readonly Mock<IWorkbookMetadataOperations> _cells = new Mock<IWorkbookMetadataOperations>();
        private readonly Mock<IExtendedWorkbook> _workbook = new Mock<IExtendedWorkbook>();
        private readonly Mock<IExtendedWorkbookFactory> _factory = new Mock<IExtendedWorkbookFactory>();
        private readonly WorkbookQuickHandle _handle;

        public QuickHandleTests()
        {
            _workbook.Setup(w => w.MetadataOperations).Returns(_cells.Object);
            _workbook.Setup(w => w.WorksheetOperations).Returns(new Mock<IWorksheetMetadataOperations>().Object);
            _factory.Setup(f => f.Create(It.IsAny<bool>())).Returns(_workbook.Object);
            _handle = new WorkbookQuickHandle(_factory.Object);
        }

        [Fact]
        public void A_cell_of_a_sheet_is_read_through_the_workbook_and_written_back_to_it()
        {
            _cells.Setup(c => c.ReadCellWithMetadata<object>("B2", 0, 0))
                .Returns(new CellValue<object>(12.5, "12.50", new ExcelMetadata { Address = "B2" }));

            var cell = _handle.Sheet["Data"].Cell["B2"];

            Assert.Equal(12.5, cell.OriginalValue);
            Assert.Equal("12.50", cell.OriginalDisplayValue);
            Assert.Equal("Data", cell.Worksheet);
            Assert.Equal("B2", cell.Address);
            _workbook.Verify(w => w.SetSheet("Data", true));
            _factory.Verify(f => f.Create(It.IsAny<bool>()), Times.Once);

            _handle.Sheet["Data"].Cell["C3"] = new ExcelValue(7);
            _cells.Verify(c => c.WriteCellWithOffset("Data", "C3", "7", 0, true));
        }

        [Fact]
        public void A_cell_is_read_from_its_own_sheet_after_another_sheet_was_opened()
        {
            string current = null;
            _workbook.Setup(w => w.SetSheet(It.IsAny<string>(), It.IsAny<bool>())).Callback<string, bool>((s, _) => current = s);
            _cells.Setup(c => c.ReadCellWithMetadata<object>("A1", 0, 0))
                .Returns(() => new CellValue<object>(current, current, new ExcelMetadata { Address = "A1" }));

            var data = _handle.Sheet["Data"];
            _ = _handle.Sheet["Other"];

            Assert.Equal("Data", data.Cell["A1"].OriginalValue);
        }

        [Fact]
        public void A_closed_handle_refuses_a_read_instead_of_reopening_and_its_workbook_is_released()
        {
            _handle.OpenWorkbook();
            _handle.CloseWorkbook();

            Assert.Throws<ExcelException>(() => _handle.Sheet["Data"].Cell["B2"]);
            _factory.Verify(f => f.Create(It.IsAny<bool>()), Times.Once);
            _workbook.Verify(w => w.CloseWorkbook(), Times.Once);
            _workbook.Verify(w => w.Dispose(), Times.Once);
        }

        [Fact]
        public void A_cell_address_must_be_given_before_the_workbook_is_read()
        {
            var sheet = _handle.Sheet["Data"];

            Assert.Throws<ArgumentException>(() => sheet.Cell[""]);
            _cells.Verify(c => c.ReadCellWithMetadata<object>(It.IsAny<string>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);
        }

        [Fact]
        public void A_cell_value_is_read_once_when_first_asked_and_a_write_reaches_the_cell_in_excel_form()
        {
            _cells.Setup(c => c.ReadCellWithMetadata<object>("Data!A1", 0, 0))
                .Returns(new CellValue<object>("old", "old", null));
            var cell = new ExcelValue(_handle, new CellAddress("Data", "A1"));
            _cells.Verify(c => c.ReadCellWithMetadata<object>(It.IsAny<string>(), It.IsAny<int>(), It.IsAny<int>()), Times.Never);

            Assert.Equal("old", cell.StringValue);
            Assert.Equal("old", cell.ToString());
            _cells.Verify(c => c.ReadCellWithMetadata<object>("Data!A1", 0, 0), Times.Once);

            var date = new DateTime(2024, 1, 2);
            cell.SetOriginalValueAndPersist(date);

            _cells.Verify(c => c.WriteCellWithOffset("Data", "A1", date.ToOADate().ToString(), 0, true));
            Assert.Equal(date, cell.OriginalValue);
            Assert.Equal(date.ToOADate(), cell.GetOriginalValueInExcelType());
        }

        [Fact]
        public void A_value_of_no_cell_is_kept_as_given_and_never_reaches_a_workbook()
        {
            var value = new ExcelValue(new ExcelValue(3));

            value.SetOriginalValueAndPersist("text");

            Assert.Equal("text", value.OriginalValue);
            Assert.False(((IInternalCellRef)value).IsAttachedToExcel());
            Assert.Null(value.Formula);
            _factory.Verify(f => f.Create(It.IsAny<bool>()), Times.Never);
        }

        [Fact]
        public void A_column_is_found_by_its_first_header_and_counted_from_one()
        {
            var range = new Mock<IReadWriteRangeRef>();
            range.Setup(r => r.GetTableOrRangeColumns(true)).Returns(new[] { "Name", "Total", "Total" });

            Assert.Equal(2, range.Object.GetRelativeColumnIndexFromColumnName("Total"));
            Assert.Throws<ArgumentException>(() => range.Object.GetRelativeColumnIndexFromColumnName("Missing"));
        }
    }
}
