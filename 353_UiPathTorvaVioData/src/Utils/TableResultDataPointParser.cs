/*
 * Reads the header and body sub-points of a table result, whose first value holds the header at
 * component 0 and the body at component 1.
 */
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Utils
{
    internal static class TableResultDataPointParser
    {
        /// <summary>
        /// Returns null, instead of throwing, when the shape check fails.
        /// </summary>
        public static ResultsDataPoint GetTableHeader(ResultsDataPoint tableDataPoint)
        {
            if (!CheckTableDataPoint(tableDataPoint))
            {
                return null;
            }
            return tableDataPoint.Values.First().Components[0];
        }

        public static ResultsDataPoint GetTableBody(ResultsDataPoint tableDataPoint)
        {
            if (!CheckTableDataPoint(tableDataPoint))
            {
                return null;
            }
            return tableDataPoint.Values.First().Components[1];
        }

        /// <summary>
        /// A null data point is rejected by Check.NotNull. Null or empty Values, or fewer than two
        /// components, give false, so the index reads in the callers stay in range.
        /// </summary>
        private static bool CheckTableDataPoint(ResultsDataPoint tableDataPoint)
        {
            Check.NotNull(tableDataPoint, "tableDataPoint");
            ResultsValue[] values = tableDataPoint.Values;
            ResultsDataPoint[] components = values?.FirstOrDefault()?.Components;
            if (components == null || components.Length < 2)
            {
                return false;
            }
            return true;
        }
    }
}
