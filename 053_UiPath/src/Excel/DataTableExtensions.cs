/*
 * Checks whether a DataTable's columns carry the default names Column1, Column2 and so on, in
 * order, and builds those names.
 */
using System;
using System.Data;
using System.Globalization;

namespace UiPath.Excel
{
    internal static class DataTableExtensions
    {
        internal static bool HasDefaultColumnNames(this DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException(nameof(dataTable));

            // Names must match position by position with a case-sensitive comparison; a table with
            // no columns counts as default.
            var counter = 1;
            foreach (DataColumn col in dataTable.Columns)
                if (col?.ColumnName != GetDefaultColumnName(counter++))
                    return false;

            return true;
        }

        /// <summary>
        /// Index 1 and up gives "Column" plus the invariant-culture number; zero or a negative
        /// index throws.
        /// </summary>
        internal static string GetDefaultColumnName(int index)
        {
            if (1 == index)
                return "Column1";
            
            if (0 >= index)
                throw new ArgumentOutOfRangeException(nameof(index));

            return $"Column{index.ToString(CultureInfo.InvariantCulture)}";
        }
    }
}
