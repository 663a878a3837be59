/*
 * Lets callers narrow a filtered table by adding conditions. Each filter names a column, either
 * directly or through a selector over the table description, and pairs it with a function from
 * FilterInfo to a string and a value. The association variants reach a column through a referenced
 * table.
 */
using System;
using System.Collections.Generic;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator
{
    public interface IFilterBuilder : IFilteredTable
    {
        void AddFilter(string columnName, Func<FilterInfo, string> filterBuilder, object value);

        void AddAssociationFilter(string referencedTableName, string columnNme, Func<FilterInfo, string> filterBuilder, object value);

        // Selector options
        void AddFilter(
            Func<TableDescription, ColumnDescription> selector,
            Func<FilterInfo, string> filterBuilder,
            object value);

        void AddAssociationFilter(
            Func<IEnumerable<AssociationDescription>, (AssociationDescription, ColumnDescription)> selector,
            Func<FilterInfo, string> filterBuilder,
            object value);
    }
}
