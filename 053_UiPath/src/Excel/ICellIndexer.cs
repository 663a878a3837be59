/*
 * Reads and writes cell values by range address, with or without a row offset.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Activities.Presentation.Converters;
using System.Xml.Serialization;

namespace UiPath.Excel
{
    public interface ICellIndexer
    {
        ExcelValue this[string range] { get; set; }

        /// <summary>
        /// The rowOffset moves the row away from the given range.
        /// </summary>
        ExcelValue this[string range, int rowOffset] { get; set; }
    }
}
