/*
 * Gets or sets a range's value by its address.
 */
using UiPath.Excel.Helpers;

namespace UiPath.Excel
{
    public interface IRangeIndexer
    {
        RangeValue this[string range] { get; set; }
    }
}
