using System;
using System.Data;
using System.Globalization;

namespace UiPath.Presentations
{
    internal static class DataTableExtensions
    {
        /// <summary>
        /// True when the columns are named Column1, Column2, ... in order (the names a table gets when its data came
        /// without a header line); also true for a table without columns.
        /// </summary>
        internal static bool HasDefaultColumnNames(this DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException(nameof(dataTable));

            var counter = 1;
            foreach (DataColumn column in dataTable.Columns)
                if (column?.ColumnName != "Column" + (counter++).ToString(CultureInfo.InvariantCulture))
                    return false;

            return true;
        }
    }
}
