/*
 * Generates SELECT and COUNT queries over one table, with its inner joins, column filters and
 * parameters all fixed at construction. Each query is built the same way: the select or count
 * head, then the joins, then the filters ANDed after WHERE. Row queries also get an ascending
 * order by primary key. The batch query adds a keyset condition from a watermark, so successive
 * calls, each given the key of the last row read, walk the table page by page. The construction
 * parameters are attached to every query, and the batch query adds key0, key1 and so on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;
using UiPath.DatabaseOperations.DataMigration.Utility;

namespace UiPath.DatabaseOperations.DataMigration.QueryGenerator
{
    public class FilteredTable : IFilteredTable
    {
        private readonly List<ColumnFilter> _filters;
        /// <summary>
        /// Maps each joined association to the alias its joined table uses in the ON clause.
        /// </summary>
        private readonly Dictionary<AssociationDescription, string> _selectedAssociations;
        /// <summary>
        /// Named values bound to every generated query, in addition to any watermark keys.
        /// </summary>
        private readonly Dictionary<string, object> _parameters;

        public FilteredTable(
            TableDescription targetTable,
            List<ColumnFilter> filters,
            Dictionary<AssociationDescription, string> selectedAssociations,
            Dictionary<string, object> parameters)
        {
            TargetTable = targetTable;
            _filters = filters;
            _selectedAssociations = selectedAssociations;
            _parameters = parameters;
        }

        public TableDescription TargetTable { get; }

        public SqlQuery GenerateCountQuery()
        {
            var stringBuilder = new StringBuilder("SELECT COUNT(*)");
            stringBuilder.Append($" FROM {TargetTable.FullTableName} AS {QueryGeneratorConstants.TargetTableAlias} ");
            GenerateAssociations(stringBuilder);
            GenerateFilters(stringBuilder);
            var sqlQuery = new SqlQuery(stringBuilder.ToString());
            sqlQuery.CommandParams.AddRange(GenerateQueryParameters(_parameters));
            return sqlQuery;
        }

        /// <summary>
        /// Every filtered row at once, in primary-key order.
        /// </summary>
        public SqlQuery GenerateSelectQuery()
        {
            var stringBuilder = new StringBuilder("SELECT ");
            stringBuilder.Append(string.Join(", ", TargetTable.Columns.Select(c => $"{QueryGeneratorConstants.TargetTableAlias}.[{c.Name}]")));
            stringBuilder.Append($" FROM {TargetTable.FullTableName} AS {QueryGeneratorConstants.TargetTableAlias} ");
            GenerateAssociations(stringBuilder);
            GenerateFilters(stringBuilder);
            GenerateStableOrder(stringBuilder);
            var sqlQuery = new SqlQuery(stringBuilder.ToString());
            sqlQuery.CommandParams.AddRange(GenerateQueryParameters());
            return sqlQuery;
        }

        public SqlQuery GenerateBatchSelectQuery(TableWatermark startAfter, int batchSize)
        {
            // batchSize is written into TOP as text. The watermark condition comes after the
            // filters and before ORDER BY, so TOP picks the first rows past the watermark in key
            // order.
            var stringBuilder = new StringBuilder($"SELECT TOP({batchSize}) ");
            stringBuilder.Append(string.Join(", ", TargetTable.Columns.Select(c => $"{QueryGeneratorConstants.TargetTableAlias}.[{c.Name}]")));
            stringBuilder.Append($" FROM {TargetTable.FullTableName} AS {QueryGeneratorConstants.TargetTableAlias} ");
            GenerateAssociations(stringBuilder);
            GenerateFilters(stringBuilder);
            var keyParameters = GenerateKeyFilters(startAfter, stringBuilder);

            GenerateStableOrder(stringBuilder);

            var sqlQuery = new SqlQuery(stringBuilder.ToString());
            sqlQuery.CommandParams.AddRange(GenerateQueryParameters(keyParameters));
            return sqlQuery;
        }

        private Dictionary<string, object> GenerateKeyFilters(TableWatermark startAfter, StringBuilder stringBuilder)
        {
            // Builds a lexicographic "greater than" over the watermark columns in their listed
            // order. For the watermark (A=5, B=7), i=0 gives "t.[A] > @key0" and i=1 appends " OR
            // (t.[A] = @key0 AND t.[B] > @key1)". The result matches rows with A above 5, or with
            // A equal to 5 and B above 7.
            static Tuple<string, Dictionary<string, object>> ForWatermark(TableWatermark tableWatermark, TableDescription targetTable)
            {
                var generatedSql = string.Empty;
                var equalityPrefix = string.Empty;
                var parameters = new Dictionary<string, object>();

                FilterInfo previousFilter = null;

                for (var i = 0; i < tableWatermark.Count; i++)
                {
                    var columnWatermark = tableWatermark[i];
                    // Only primary-key columns are accepted: a name that the lookup does not
                    // return as a key yields null and an InvalidOperationException.
                    var column = targetTable.PrimaryKey(columnWatermark.ColumnName);

                    if (column == null)
                    {
                        throw new InvalidOperationException($"Table doesn't contain a primary key column with [{columnWatermark.ColumnName}] name");
                    }

                    var paramName = $"key{i}";
                    var catFilter = new FilterInfo
                    {
                        ColumnAlias = QueryGeneratorConstants.TargetTableAlias,
                        ColumnName = column.Name,
                        ParameterName = paramName
                    };

                    // The watermark value is converted to the column's CLR type before it is
                    // bound; a value that cannot be converted stops the query with
                    // ArgumentException.
                    if (!columnWatermark.Value.TryConvertObject(column.Type.ClrType, out var convertedValue))
                    {
                        throw new ArgumentException("Cannot match value to column type", nameof(startAfter));
                    }

                    parameters.Add(paramName, convertedValue);

                    if (i == 0)
                    {
                        generatedSql = SimpleColumnFilters.GreaterThan(catFilter);
                    }
                    else
                    {
                        // equalityPrefix grows by one equality per step and always ends at the
                        // column before the current one, for example "t.[A] = @key0 AND t.[B] =
                        // @key1" at i=2.
                        equalityPrefix += (equalityPrefix.Length == 0 ? string.Empty : " AND ") + SimpleColumnFilters.EqualTo(previousFilter);
                        generatedSql += $" OR ({equalityPrefix} AND {SimpleColumnFilters.GreaterThan(catFilter)})";
                    }

                    previousFilter = catFilter;
                }

                return new Tuple<string, Dictionary<string, object>>(generatedSql, parameters);
            }

            if (startAfter == null)
            {
                throw new ArgumentNullException(nameof(startAfter));
            }

            if (!startAfter.Any())
            {
                throw new ArgumentException("Table watermark doesn't contain any values", nameof(startAfter));
            }

            // If the filters have already opened a WHERE, the keyset condition is ANDed to them;
            // otherwise it opens the WHERE itself.
            stringBuilder.Append(_filters.Any() ? " AND " : " WHERE ");

            var (sqlFilter, parameters) = ForWatermark(startAfter, TargetTable);
            // The parentheses keep the ORs of the keyset condition from escaping the filters.
            // Without them, "f AND x OR y" would also return rows that fail f.
            stringBuilder.Append(_filters.Any() ? $"({sqlFilter})" : sqlFilter);

            return parameters;
        }

        private void GenerateAssociations(StringBuilder stringBuilder)
        {
            if (!_selectedAssociations.Any())
            {
                return;
            }

            // Each association adds "INNER JOIN Ref AS alias ON t.[Fk] = alias.[Pk]", joining the
            // target's foreign-key column to the referenced primary key.
            foreach (var selectedAssociation in _selectedAssociations)
            {
                stringBuilder.Append($"INNER JOIN ");
                stringBuilder.Append($"{selectedAssociation.Key.Reference.FullTableName} AS {selectedAssociation.Value} ");
                stringBuilder.Append($"ON ");
                stringBuilder.Append($"{QueryGeneratorConstants.TargetTableAlias}.[{selectedAssociation.Key.FkColumn}] = {selectedAssociation.Value}.[{selectedAssociation.Key.PkColumn}]");
            }
        }

        private void GenerateFilters(StringBuilder stringBuilder)
        {
            if (!_filters.Any())
            {
                return;
            }

            stringBuilder.Append(" WHERE ");
            // Each ColumnFilter contributes its own predicate, already ANDed within that column,
            // and these predicates are ANDed across columns.
            stringBuilder.Append(string.Join(" AND ", _filters.Select(x => x.GenerateFilter())));
        }

        private void GenerateStableOrder(StringBuilder stringBuilder)
        {
            // Without primary keys no ORDER BY is written, so the database returns the rows in no
            // set order.
            if (!TargetTable.PrimaryKeys().Any())
            {
                return;
            }

            stringBuilder.Append(" ORDER BY ");
            var pkOrderBy = TargetTable.PrimaryKeys().Select(keyColumn => $"{QueryGeneratorConstants.TargetTableAlias}.[{keyColumn.Name}] ASC");
            stringBuilder.Append(string.Join(",", pkOrderBy));
        }

        /// <summary>
        /// Merges the construction parameters with the optional key parameters into SqlQueryParam
        /// objects; Union drops pairs that are equal in both key and value.
        /// </summary>
        private IEnumerable<SqlQueryParam> GenerateQueryParameters(Dictionary<string, object> keyParameters = null)
        {
            var parameters = _parameters.AsEnumerable();
            if (keyParameters != null)
            {
                parameters = parameters.Union(keyParameters);
            }

            return parameters.Select(x => new SqlQueryParam(x.Key, x.Value, null)).ToList();
        }
    }
}
