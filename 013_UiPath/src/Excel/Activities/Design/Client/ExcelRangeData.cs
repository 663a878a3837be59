/*
 * Holds one range read: its address, its DataTable, whether a header was found, a write address
 * and cell types.
 */
using System.Data;

namespace UiPath.Excel.Activities.Design.Client
{
    public class ExcelRangeData
    {
        public string RangeAddress { get; set; }

        public DataTable DataTable { get; set; }

        public bool HeaderFound { get; set; }

        public string WriteAddress { get; set; }

        public CellTypeWrapper[][] CellTypes { get; set; }
    }
}
