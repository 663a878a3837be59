/*
 * Orders table descriptions so that each table is yielded after the tables it references, working
 * separately within each schema. The constructor groups tables by schema, and enumeration joins
 * one dependency-ordered sequence per schema. A dependency counts only when its association's key
 * column is Id, it points at another table, and that table is not excluded. Excluded tables are
 * also left out of the output. A table that references a table outside its schema or outside the
 * list, or sits in a cycle, is never returned, because its dependency set never empties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Importer
{
    public class OrderedTables : IOrderedTables
    {
        private class TableDependency
        {
            public TableDescription Info { get; private set; }
            public HashSet<string> Dependencies { get; private set; }
            public static TableDependency FromTable(TableDescription table, IEnumerable<string> ignoredAssociations)
            {
                var dependenciesHashSet = new HashSet<string>(table.Associations
                    .Where(x => NoPkReferenceExists(x, table.Name, ignoredAssociations))
                    .Select(x => x.Reference.FullTableName));
                
                return new TableDependency
                {
                    Info = table,
                    Dependencies = dependenciesHashSet
                };
            }
        }

        private readonly IEnumerable<string> _excludedTables;

        private readonly Dictionary<string, List<TableDescription>> _unorderedSchemaTables = new Dictionary<string, List<TableDescription>>();


        public OrderedTables(IEnumerable<TableDescription> unorderedTables, IEnumerable<string> excludedTables = null)
        {
            if (unorderedTables == null)
            {
                throw new ArgumentNullException(nameof(unorderedTables));
            }

            foreach (var table in unorderedTables)
            {
                if (!_unorderedSchemaTables.ContainsKey(table.Schema))
                {
                    _unorderedSchemaTables.Add(table.Schema, new List<TableDescription>());
                }

                _unorderedSchemaTables[table.Schema].Add(table);
            }

            _excludedTables = excludedTables ?? Array.Empty<string>();
        }

        public IEnumerator<TableDescription> GetEnumerator() =>
            _unorderedSchemaTables.SelectMany(unorderedTables => GetTablesInOrder(unorderedTables.Value)).GetEnumerator();

        /// <summary>
        /// Runs a queue-based topological sort lazily. The first pass enqueues tables with no
        /// dependencies. Each later pass yields one dequeued table, removes its name from every
        /// remaining dependency set, and enqueues tables left with none. With A, B referencing A,
        /// and C referencing B, the passes yield A, then B, then C, and stop when the queue
        /// empties.
        /// </summary>
        public IEnumerable<TableDescription> GetTablesInOrder(IEnumerable<TableDescription> unorderedTables)
        {
            var tableDependencies = ExtractDependencies(unorderedTables);
            var tableQueue = new Queue<TableDescription>();

            do
            {
                TableDescription queuedTable = null;
                if (tableQueue.Count > 0)
                {
                    queuedTable = tableQueue.Dequeue();

                    yield return queuedTable;
                }
                
                // Iterating over a copy lets matched entries be removed from the dictionary inside
                // the loop without breaking the enumeration.
                var tempTableDependencyList = tableDependencies.Values.ToList();
                foreach (var dependencyInfo in tempTableDependencyList)
                {
                    if (queuedTable != null)
                        dependencyInfo.Dependencies.Remove(queuedTable.FullTableName);

                    if (dependencyInfo.Dependencies.Count == 0)
                    {
                        tableQueue.Enqueue(dependencyInfo.Info);
                        tableDependencies.Remove(dependencyInfo.Info.FullTableName);
                    }
                }

                queuedTable = null;
            } while (tableQueue.Count != 0);
        }
        
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private Dictionary<string, TableDependency> ExtractDependencies(IEnumerable<TableDescription> tables)
        {
            // ToDictionary throws if two tables in the same schema share a full table name.
            var tablesDict = tables.Where(x => !_excludedTables.Contains(x.FullTableName))
                .ToDictionary(key => key.FullTableName);
            var dependencies = new Dictionary<string, TableDependency>();
            foreach (var (key, table) in tablesDict)
            {
                var dependency = TableDependency.FromTable(table, _excludedTables);
                dependencies.Add(key, dependency);
            }

            return dependencies;
        }

        /// <summary>
        /// Compares short names, so a reference to a same-named table in another schema is treated
        /// like a self-reference and skipped.
        /// </summary>
        private static bool NoPkReferenceExists(AssociationDescription association,
            string tableName, IEnumerable<string> associationsToIgnore) =>
            association.PkColumn == "Id" && association.Reference.Name != tableName &&
            !associationsToIgnore.Contains(association.Reference.FullTableName);
    }
}
