/*
 * Groups table descriptions by schema and enumerates each group so that a table follows the tables
 * it references through associations on an "Id" primary key column. Excluded tables are left out
 * of the output and are not counted as dependencies. The order comes from a queue-based pass that
 * releases a table once its dependency set is empty. Tables in a cycle, or tables that reference a
 * table not yielded from the same group, are never yielded. Enumeration is lazy and recomputes the
 * order on every pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.DatabaseOperations.DataMigration.Importer
{
    public class OrderedTables : IOrderedTables
    {
        private readonly IEnumerable<string> _excludedTables;

        /// <summary>
        /// Maps each schema name to its tables, kept in input order.
        /// </summary>
        private readonly Dictionary<string, List<TableDescription>> _unorderedSchemaTables = new Dictionary<string, List<TableDescription>>();

        public OrderedTables(IEnumerable<TableDescription> unorderedTables, IEnumerable<string> excludedTables = null)
        {
            if (unorderedTables == null)
            {
                throw new ArgumentNullException(nameof(unorderedTables));
            }

            _excludedTables = excludedTables ?? Array.Empty<string>();

            foreach (var table in unorderedTables)
            {
                if (!_unorderedSchemaTables.ContainsKey(table.Schema))
                {
                    _unorderedSchemaTables.Add(table.Schema, new List<TableDescription>());
                }

                _unorderedSchemaTables[table.Schema].Add(table);
            }
        }

        /// <summary>
        /// Each schema group is ordered on its own, so a reference to a table in another schema is
        /// never satisfied.
        /// </summary>
        public IEnumerator<TableDescription> GetEnumerator() => _unorderedSchemaTables
            .SelectMany((unorderedTables) => GetTablesInOrder(unorderedTables.Value))
            .GetEnumerator();

        /// <summary>
        /// Each pass yields at most one queued table, removes it from every remaining dependency
        /// set and queues the tables whose set is now empty. For example, with A referencing B, the
        /// first pass queues B, the next yields B and queues A, and the third yields A.
        /// </summary>
        public IEnumerable<TableDescription> GetTablesInOrder(IEnumerable<TableDescription> unorderedTables)
        {
            var tableDependencies = ExtractDependencies(unorderedTables);

            var toAdd = new Queue<TableDescription>();

            // do-while lets the first pass run with an empty queue, to seed the tables that have
            // no dependencies.
            do
            {
                TableDescription currentlyAdded = null;

                if (toAdd.Count > 0)
                {
                    var table = toAdd.Dequeue();
                    currentlyAdded = table;

                    yield return table;
                }

                // Iterates over a copy because entries are removed from tableDependencies inside
                // the loop.
                foreach (var dependency in tableDependencies.Values.ToList())
                {
                    if (currentlyAdded != null)
                    {
                        dependency.Dependencies.Remove(currentlyAdded.FullTableName);
                    }

                    if (dependency.Dependencies.Count == 0)
                    {
                        toAdd.Enqueue(dependency.Info);
                        tableDependencies.Remove(dependency.Info.FullTableName);
                    }
                }
            }
            while (toAdd.Count != 0);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private Dictionary<string, TableDependency> ExtractDependencies(IEnumerable<TableDescription> tables)
        {
            // ToDictionary throws if two tables in one schema share a FullTableName.
            var namedTables = tables.Where(x => !_excludedTables.Contains(x.FullTableName)).ToDictionary(key => key.FullTableName);

            var result = new Dictionary<string, TableDependency>();

            foreach (var table in namedTables)
            {
                var tableDependency = TableDependency.FromTable(table.Value, _excludedTables);
                result.Add(table.Key, tableDependency);
            }

            return result;
        }

        private class TableDependency
        {
            public TableDescription Info { get; private set; }

            public HashSet<string> Dependencies { get; private set; }

            public static TableDependency FromTable(TableDescription table, IEnumerable<string> ignoredAssociations)
            {
                // Self-references are skipped by comparing Name, not FullTableName, and the
                // HashSet merges several associations to the same table.
                var dependencies = table.Associations.Where(x => IsDependency(x, table.Name, ignoredAssociations)).Select(x => x.Reference.FullTableName);
                var result = new TableDependency
                {
                    Info = table,
                    Dependencies = new HashSet<string>(dependencies)
                };

                return result;
            }

            internal static bool IsDependency(AssociationDescription association, string tableName, IEnumerable<string> associationsToIgnore) => association.PkColumn == "Id" && association.Reference.Name != tableName && !associationsToIgnore.Contains(association.Reference.FullTableName);
        }
    }
}
