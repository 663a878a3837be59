using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Contract;

internal interface ITextToColumnsSeparatorInternal
{
    void SplitTextToColumns(Range source, Range destination);
}
