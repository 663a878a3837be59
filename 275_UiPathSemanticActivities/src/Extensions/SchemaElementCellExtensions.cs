/*
 * Wraps a sequence of cells in one row of a new table keyed "Table", whose second constructor
 * argument is null; the result is never null.
 */
using System.Collections.Generic;
using UiPath.Semantic.Activities.Models;

#nullable enable

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class SchemaElementCellExtensions
    {
        public static SchemaElementTable? ToSchemaElementTable(this IEnumerable<SchemaElementCell> cells)
        {
            var row = new SchemaElementRow(cells);
            var table = new SchemaElementTable("Table", null);

            table.AddRow(row);

            return table;
        }
    }
}
