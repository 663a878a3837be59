using System.Globalization;

namespace System.Data
{
    internal static class SharedDataTableExtensions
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

        /// <summary>
        /// Gives a table without a name the default one, so that it can be serialized; returns the same table.
        /// </summary>
        internal static DataTable WithDefaultName(this DataTable dataTable)
        {
            if (string.IsNullOrEmpty(dataTable.TableName))
                dataTable.TableName = "DataTable";
            return dataTable;
        }
    }
}
