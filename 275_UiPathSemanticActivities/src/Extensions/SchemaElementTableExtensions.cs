/*
 * Removes the columns of a table in which no row has a non-blank cell value and returns how many
 * were removed.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Extensions;

#nullable enable

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class SchemaElementTableExtensions
    {
        public static int RemoveEmptyColumns(this SchemaElementTable table)
        {
            // Starts from every column and drops each one found with a value, stopping early once
            // none are left; e.g. with columns A, B and C and values only under A and C, B is
            // removed and 1 is returned.
            var columns = table.GetColumns().ToSet();

            foreach (var row in table.GetRows())
            {
                for (int i = 0; i < row.Length; i++)
                {
                    var cell = row[i];
                    if (!string.IsNullOrWhiteSpace(cell.Value))
                        columns.Remove(cell.ColumnName);
                }

                if (columns.Count == 0)
                    break;
            }

            columns.ForEach(table.RemoveColumn);

            return columns.Count;
        }
    }
}
