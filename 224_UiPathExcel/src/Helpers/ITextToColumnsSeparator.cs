/*
 * Contract for splitting the text of a source range into columns placed at a destination range.
 */
using System;

namespace UiPath.Excel.Helpers
{
    public interface ITextToColumnsSeparator
    {
        void SplitTextToColumns(Microsoft.Office.Interop.Excel.Range source, Microsoft.Office.Interop.Excel.Range destination);
    }
}
