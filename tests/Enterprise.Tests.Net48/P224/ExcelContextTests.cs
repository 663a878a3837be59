extern alias P053;

using System.Runtime.InteropServices;
using P053::UiPath.Excel;
using P053::UiPath.Excel.Properties;
using Xunit;

namespace Enterprise.Tests.P224
{
    // Excel's COM errors turned into messages by the context the call ran in.
    public class ExcelContextTests
    {
        private const int GenericExcelError = unchecked((int)0x800A03EC);

        [Fact]
        public void The_same_error_reads_by_the_context_and_fills_in_the_address()
        {
            var error = new COMException("raw", GenericExcelError);

            Assert.Equal(UiPath_Excel.RangeDoesNotExistException, error.GetMessage(ExcelContext.Range));
            Assert.Equal(string.Format(UiPath_Excel.RangeDoesNotExist, "B7"), error.GetMessage(ExcelContext.RangeWithAddress, "B7"));
            Assert.Equal(UiPath_Excel.CannotRemoveDuplicates, error.GetMessage(ExcelContext.RemoveDuplicates));
        }

        [Fact]
        public void An_error_the_context_does_not_name_keeps_the_com_message()
        {
            Assert.Equal("raw", new COMException("raw", GenericExcelError).GetMessage(ExcelContext.Sheet));
            Assert.Equal("raw", new COMException("raw", unchecked((int)0x80004005)).GetMessage(ExcelContext.Range));
        }

        [Fact]
        public void A_failing_call_is_rethrown_as_an_excel_error_with_the_context_message()
        {
            var thrown = Assert.Throws<ExcelException>(() =>
                ExcelContextHelper.Execute<int>(() => throw new COMException("raw", GenericExcelError), ExcelContext.RangeWithAddress, "C3"));

            Assert.Equal(string.Format(UiPath_Excel.RangeDoesNotExist, "C3"), thrown.Message);
            Assert.IsType<COMException>(thrown.InnerException);
        }
    }
}
