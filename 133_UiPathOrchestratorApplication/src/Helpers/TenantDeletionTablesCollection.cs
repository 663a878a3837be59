/*
 * Orders tenant-scoped tables so that each table comes before the other kept tables it references
 * through an Id foreign key. ExtractDependencies keeps tables that have a tenant id column or
 * reference, by Id, a table that does, and skips the Tenants table. For each kept table it records
 * the other kept tables it points at. GetOrderedTables repeatedly emits tables with no remaining
 * dependencies, referenced tables first, then reverses the list so referencing tables come first.
 * The order is computed once in the constructor, and every enumeration replays the same list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.AdministrativeService;
using UiPath.Orchestrator.Application.Extensions;

namespace UiPath.Orchestrator.Application.Helpers
{
    public class TenantDeletionTablesCollection : IEnumerable<TenantTableDeletionInfo>
    {
        private readonly IEnumerable<TenantTableDeletionInfo> _tablesToDelete;

        public TenantDeletionTablesCollection(IEnumerable<TableDto> tables)
        {
            _tablesToDelete = GetOrderedTables(tables);
        }

        public IEnumerator<TenantTableDeletionInfo> GetEnumerator()
        {
            return _tablesToDelete.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _tablesToDelete.GetEnumerator();
        }

        // we need to identify a topological ordering of tables to decide the deletion order
        // we group tables based on artificial levels starting from outer tables and going down in each level;
        // tables in the same level don't have dependencies and can be removed at the same time
        private static IEnumerable<TenantTableDeletionInfo> GetOrderedTables(IEnumerable<TableDto> tables)
        {
            // The dictionary is consumed as tables are emitted: entries and their dependency sets
            // shrink on each pass.
            var dependencies = ExtractDependencies(tables);
            var orderedTables = new List<TenantTableDeletionInfo>();
            var queue = new Queue<TenantTableDeletionInfo>();
            do
            {
                // The first pass dequeues nothing, so it only seeds the queue with tables that
                // depend on nothing.
                TenantTableDeletionInfo info = null;
                if (queue.Count > 0)
                {
                    info = queue.Dequeue();
                    orderedTables.Add(info);
                }

                // ToList copies the values because the loop removes dictionary entries, which
                // would otherwise break the enumeration.
                foreach (TableDependency dependency in dependencies.Values.ToList())
                {
                    if (info != null)
                    {
                        dependency.Dependencies.Remove(info.Name);
                    }

                    if (dependency.Dependencies.Count != 0)
                    {
                        continue;
                    }

                    queue.Enqueue(dependency.Info);
                    dependencies.Remove(dependency.Info.Name);
                }
            } while (queue.Count != 0);

            // Example: A references B, so B is emitted first, then A once B leaves A's set;
            // reversing gives A then B, so the referencing table is deleted first. Tables caught
            // in a dependency cycle never reach an empty set and are left out.
            orderedTables.Reverse();
            return orderedTables;
        }

        private static Dictionary<string, TableDependency> ExtractDependencies(IEnumerable<TableDto> tables)
        {
            // Removals in GetOrderedTables match by Info.Name and by PkTable strings, so these
            // must share the TableFqn key format.
            var localTables = tables.ToDictionary(key => key.TableFqn());
            var dependencies = new Dictionary<string, TableDependency>();
            foreach ((string key, var value) in localTables)
            {
                TableDependency tableDependency = TableDependency.FromTable(value);
                if (tableDependency.IsTenantTable)
                {
                    continue;
                }

                // A table without its own tenant id column is kept only if some Id-key association
                // points at a table that has one, and that association is stored on Info.
                if (!tableDependency.Info.HasTenantId)
                {
                    var association = value.Associations.FirstOrDefault(x =>
                        x.PkColumn == nameof(BaseEntityDto<int>.Id) &&
                        localTables[x.PkTable].HasTenantIdColumn());
                    if (association == null)
                    {
                        continue;
                    }

                    tableDependency.Info.TenantReferenceFkColumn = association.FkColumn;
                    tableDependency.Info.TenantReferencePkColumn = association.PkColumn;
                    tableDependency.Info.TenantReferenceTable = association.PkTable;
                }

                dependencies.Add(key, tableDependency);
            }

            foreach (TableDependency dependency in dependencies.Values)
            {
                // Drops references to skipped tables or tables outside the input, so they never
                // block ordering.
                dependency.Dependencies.RemoveWhere(name => !dependencies.ContainsKey(name));
            }

            return dependencies;
        }

        private class TableDependency
        {
            private const string TenantsTableName = "Tenants";

            public TenantTableDeletionInfo Info { get; private set; }
            public HashSet<string> Dependencies { get; private set; }
            public bool IsTenantTable { get; private set; }

            public static TableDependency FromTable(TableDto table)
            {
                return new TableDependency
                {
                    Info = new TenantTableDeletionInfo
                    {
                        Name = TableExtensions.CreateTableFqn(table.Schema, table.Name),
                        HasTenantId = table.HasTenantIdColumn()
                    },
                    Dependencies = table.Associations
                        .Where(x => Filter(x, table.Name))
                        .Select(x => x.PkTable)
                        .ToHashSet(),
                    IsTenantTable = table.Name == TenantsTableName
                };
            }

            /// <summary>
            /// Only Id-key references count. Self-references are ignored, or the table would wait
            /// on itself forever, and Tenants is never ordered. The comparison uses the bare table
            /// name.
            /// </summary>
            private static bool Filter(AssociationDto association, string tableName)
            {
                string targetTableName = association.PkTable.ExtractTableName();
                return association.PkColumn == nameof(BaseEntityDto<int>.Id) &&
                       targetTableName != tableName &&
                       targetTableName != TenantsTableName;
            }
        }
    }
}
