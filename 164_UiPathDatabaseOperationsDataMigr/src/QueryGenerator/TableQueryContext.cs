using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.DatabaseOperations.DataMigration.Utility;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    /// <summary>
    /// Collects filters, joined associations and parameter values for one table, then validates
    /// them in Build. Filters are keyed by "alias.[column]", so several clauses on the same column
    /// share one ColumnFilter.
    /// </summary>
    public class TableQueryContext
    {
        private readonly TableDescription _targetTable;
        /// <summary>
        /// Maps each joined association to its alias. An association is added once and keeps the
        /// alias from its first use.
        /// </summary>
        private readonly Dictionary<AssociationDescription, string> _selectedAssociations = new();
        private readonly Dictionary<string, object> _parameters = new();
        private readonly Dictionary<string, ColumnFilter> _columnFilters = new();
        /// <summary>
        /// Records, for each parameter name, every column it filters, so Build can check the value
        /// converts to each column's CLR type.
        /// </summary>
        private readonly Dictionary<string, HashSet<ColumnDescription>> _parameterValidations = new();
        internal TableQueryContext(TableDescription targetTable)
        {
            _targetTable = targetTable;
        }
        /// <summary>
        /// Appends an association column filter query the export query.
        /// </summary>
        /// <remarks>
        /// Example: Where(c => c.City.Name like 'John'
        /// </remarks>
        /// <param name="referencedTableName">The name of the referenced table that holds the filtered column</param>
        /// <param name="columnNme">The filtered column</param>
        /// <param name="filterBuilder">The filter criteria definition</param>
        /// <param name="value">The filter parameter</param>
        public TableQueryContext WhereAssociationColumn(string referencedTableName, string columnNme, Func<FilterInfo, string> filterBuilder, object value)
        {
            var association = _targetTable.Associations.FirstOrDefault(x => x.Reference.Name == referencedTableName);

            var referencedColumn = association?.Reference.Columns.FirstOrDefault(x => x.Name == columnNme);

            var parameterName = $"p{_parameters.Count}";

            // AddAssociation throws ArgumentException when no association references the table,
            // and AddColumnFilter throws when the column is missing. Both run before the value is
            // stored.
            var tableAlias = AddAssociation(association);
            AddColumnFilter(referencedColumn, tableAlias, filterBuilder, parameterName);
            _parameters.Add(parameterName, value);
            return this;
        }
        /// <summary>
        /// Appends an association column filter query the export query. Does not allow for parameter to be specified
        /// </summary>
        /// <remarks>
        /// Example: Where(c => c.City.Name like 'John'
        /// </remarks>
        /// <param name="referencedTableName">The name of the referenced table that holds the filtered column</param>
        /// <param name="columnNme">The filtered column</param>
        /// <param name="parameterName">The name of the parameter to hold the filter value</param>
        /// <param name="filterBuilder">The filter criteria definition</param>
        public TableQueryContext WhereAssociationColumn(string referencedTableName, string columnNme, string parameterName, Func<FilterInfo, string> filterBuilder)
        {
            var association = _targetTable.Associations.FirstOrDefault(x => x.Reference.Name == referencedTableName);

            var referencedColumn = association?.Reference.Columns.FirstOrDefault(x => x.Name == columnNme);

            // No value is stored here. The parameter is only registered for validation, so Build
            // throws unless its dictionary supplies this name.
            var tableAlias = AddAssociation(association);
            AddColumnFilter(referencedColumn, tableAlias, filterBuilder, parameterName);

            return this;
        }

        /// <summary>
        /// Appends a table column filter query the export query.
        /// </summary>
        /// <remarks>
        /// Example: Where(c => c.FirstName like 'John'
        /// </remarks>
        /// <param name="columnName">The filtered column name</param>
        /// <param name="filterBuilder">The filter criteria definition</param>
        /// <param name="value">The filter parameter</param>
        public TableQueryContext WhereColumn(string columnName, Func<FilterInfo, string> filterBuilder, object value)
        {
            var targetColumn = _targetTable.Columns.FirstOrDefault(x => x.Name == columnName);

            var parameterName = $"p{_parameters.Count}";

            // "t" is the alias for the target table itself. Referenced tables use "s0", "s1" and
            // so on.
            AddColumnFilter(targetColumn, "t", filterBuilder, parameterName);
            _parameters.Add(parameterName, value);

            return this;
        }

        /// <summary>
        /// Appends a table column filter query the export query.
        /// </summary>
        /// <remarks>
        /// Example: Where(c => c.FirstName like 'John'
        /// </remarks>
        /// <param name="columnName">The filtered column name</param>
        /// <param name="parameterName">The name of the parameter to hold the filter value</param>
        /// <param name="filterBuilder">The filter criteria definition</param>
        public TableQueryContext WhereColumn(string columnName, string parameterName, Func<FilterInfo, string> filterBuilder)
        {
            var targetColumn = _targetTable.Columns.FirstOrDefault(x => x.Name == columnName);

            AddColumnFilter(targetColumn, "t", filterBuilder, parameterName);

            return this;
        }
        /// <summary>
        /// Builds the definition so it can be used by the database exporter. Should be called after the needed filters have been applied.
        /// </summary>
        /// <param name="parameters">Can be used to provide parameter values in bulk. Can be combined with parameter values provided in the where call.</param>
        /// <returns>A filtered table instance</returns>
        /// <exception cref="InvalidOperationException">Thrown when one of the parameters is missing or the provided value cannot be converted to the type of at least one of the filtered columns.</exception>
        public IFilteredTable Build(Dictionary<string, object>? parameters = null)
        {
            // Bulk values are added with Add, so a name already given to a Where call throws
            // ArgumentException instead of overwriting. Build also mutates this context, so a
            // second call with the same dictionary throws.
            if (parameters != null)
                foreach (var (key, value) in parameters) _parameters.Add(key, value);

            foreach (var parameterValidation in _parameterValidations)
            {
                // Only parameters that some filter references are checked. Extra supplied values
                // pass through unchecked.
                if (!_parameters.TryGetValue(parameterValidation.Key, out var value))
                {
                    throw new InvalidOperationException(
                        $"Parameter {parameterValidation.Key} was not provided");
                }

                // The conversion result is written back into the local value, so each later column
                // checks the already converted value. The converted value is stored back, so
                // FilteredTable receives the converted objects.
                if (parameterValidation.Value.Any(column => !TryConvertObject(value, column, out value)))
                {
                    throw new InvalidOperationException("Cannot match value to column type");
                }
                _parameters[parameterValidation.Key] = value;
            }
            return new FilteredTable(_targetTable, _columnFilters.Values.ToList(), _selectedAssociations, _parameters);
        }
        private static bool TryConvertObject(object value, ColumnDescription columnDescription, out object converted)
        {
            var type = columnDescription.Type.ClrType;

            return value.TryConvertObject(type, out converted);
        }
        private static string GenerateFilterName(string columnName, string columnAlias) => $"{columnAlias}.[{columnName}]";
        private void AddColumnFilter(ColumnDescription column, string tableAlias, Func<FilterInfo, string> filterBuilder, string parameterName)
        {
            if(column is null)
            {
                throw new ArgumentException("Table doesn't contain any columns with this name");
            }

            // Repeated filters on the same column and alias reuse one ColumnFilter, so their
            // clauses accumulate in call order.
            if (!_columnFilters.ContainsKey(GenerateFilterName(column.Name, tableAlias)))
            {
                var filter = ColumnFilter.ForColumn(column, tableAlias);
                _columnFilters.Add(GenerateFilterName(column.Name, tableAlias), filter);
            }

            // Accumulate all clauses for the same column
            _columnFilters[GenerateFilterName(column.Name, tableAlias)].Add(filterBuilder, parameterName);
            if (!_parameterValidations.ContainsKey(parameterName))
            {
                _parameterValidations.Add(parameterName, new HashSet<ColumnDescription>());
            }
            _parameterValidations[parameterName].Add(column);
        }
        /// <summary>
        /// Joins the association once and returns its alias: a new one takes "s" and the count of
        /// associations before it; one already joined keeps the alias of its first use.
        /// </summary>
        private string AddAssociation(AssociationDescription association)
        {
            if (association is null)
            {
                throw new ArgumentException("Table doesn't contain any association with this name");
            }
            
            if (!_selectedAssociations.TryGetValue(association, out var alias))
            {
                alias = $"s{_selectedAssociations.Count}";
                _selectedAssociations.Add(association, alias);
            }
            return alias;
        }
    }
    
}
