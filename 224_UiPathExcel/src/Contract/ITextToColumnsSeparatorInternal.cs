/*
 * Extends the public separator type with an internal split from an Interop source range into a
 * destination range.
 */
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Contract;

internal interface ITextToColumnsSeparatorInternal : Helpers.ITextToColumnsSeparator
{
    void SplitTextToColumns(Range source, Range destination);
}
