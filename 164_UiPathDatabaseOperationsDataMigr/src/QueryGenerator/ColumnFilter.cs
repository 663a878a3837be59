/*
 * Collects the conditions on one column of a query and joins them into one SQL predicate. Each
 * condition comes from a builder function that receives the column's name, its alias and a
 * parameter name, such as the builders in SimpleColumnFilters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    public class ColumnFilter
    {
        private readonly ColumnDescription _column;
        private readonly string _columnAlias;
        private readonly List<string> _filters = new List<string>();

        private ColumnFilter(ColumnDescription column, string columnAlias)
        {
            _column = column;
            _columnAlias = columnAlias;
        }

        /// <summary>
        /// The condition is built at once from the column fixed at creation; parameterName is
        /// passed on as given.
        /// </summary>
        public void Add(Func<FilterInfo, string> filterBuilder, string parameterName)
        {
            var filterInfo = new FilterInfo
            {
                ColumnName = _column.Name,
                ColumnAlias = _columnAlias,
                ParameterName = parameterName
            };

            var filter = filterBuilder(filterInfo);
            _filters.Add(filter);
        }

        public string GenerateFilter()
        {
            // One condition is returned as is, and with none the result is null. Two or more are
            // joined with AND, for example "t.[Age] > @p0 AND t.[Age] < @p1".
            var ourFilter = _filters.Count <= 1 ? _filters.FirstOrDefault() : string.Join(" AND ", _filters) ?? "";
            return ourFilter;
        }

        public static ColumnFilter ForColumn(ColumnDescription column, string columnAlias)
        {
            return new ColumnFilter(column, columnAlias);
        }
    }
}
