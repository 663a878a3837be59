/*
 * Gets or sets a value in the current row by column index.
 */
namespace UiPath.Excel
{
    public interface ICurrentRowByNumberIndexer
    {
        ExcelValue this[int index] { get; set; }
    }
}
