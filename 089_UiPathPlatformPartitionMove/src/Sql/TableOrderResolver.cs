/*
 * Turns an Entity Framework model into an ordered list of table descriptions. GetTables keeps the
 * root entity types that have a primary key and passes them to ResolveTablesOrder, which sorts
 * them so that each foreign key's principal table comes before its dependent table. GetTables then
 * builds a TableInfo for each sorted type, with columns from GetColumnInfos. Every table is given
 * the model's default schema.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.Platform.Partition.Move.Sql
{
    public static class TableOrderResolver
    {
        /// <summary>
        /// Only types with a primary key and no base type are considered, so each inheritance
        /// hierarchy appears once, through its root.
        /// </summary>
        public static IList<TableInfo> GetTables(DbContext context)
        {
            var entityTypes = context.Model;
            var schemaName = entityTypes.GetDefaultSchema();
            var tableInfos = new List<TableInfo>();

            foreach (var entityType in ResolveTablesOrder(
                    entityTypes.GetEntityTypes().ToList().FindAll(it => it.FindPrimaryKey() != null && it.BaseType == null)
               ))
            {
                // Root types split over one table share its key; their other columns come along.
                var columnInfos = GetColumnInfos(entityType.GetProperties().Concat(entityTypes.GetEntityTypes()
                    .Where(it => it != entityType && it.BaseType == null && it.GetTableName() == entityType.GetTableName())
                    .SelectMany(it => it.GetProperties().Where(p => !p.IsPrimaryKey()))));
                // HasEntityId is true when the type defines any key, primary or alternate.
                var tableInfo = new TableInfo
                {
                    Schema = schemaName,
                    Name = entityType.GetTableName(),
                    HasEntityId = entityType.GetKeys().Any(),
                };
                tableInfo.Columns.AddRange(columnInfos);
                // A table is returned only if at least one of its gathered columns belongs to a
                // primary key; other tables are dropped without an error.
                if (tableInfo.Columns.Any(c => c.IsPrimaryKey))
                {
                    tableInfos.Add(tableInfo);
                }
            }

            return tableInfos;
        }

        public static IList<ColumnInfo> GetColumnInfos(IEnumerable<IProperty> properties)
        {
            // The column name comes from the Relational:ColumnName annotation when it is set, and
            // from the property name otherwise. SqlType is the relational store type text, such as
            // uniqueidentifier or nvarchar(450), which TableCleaner inspects.
            return (from x in properties
                    select new ColumnInfo
                    {
                        IsPrimaryKey = x.IsPrimaryKey(),
                        IsNullable = x.IsNullable,
                        Name = x.FindAnnotation("Relational:ColumnName") != null ? x.FindAnnotation("Relational:ColumnName")!.Value!.ToString() : x.Name,
                        Type = new ColumnType
                        {
                            ClrType = x.ClrType,
                            SqlType = x.GetColumnType(),
                            MaxLength = x.GetMaxLength()
                        }
                    }).ToList();
        }

        /// <summary>
        /// Topological sort by Kahn's algorithm over table names, returning principals before
        /// dependents. If B references A and C references B, in-degrees start at A 0, B 1 and C 1,
        /// and the result is A, B, C.
        /// </summary>
        public static IEnumerable<IEntityType> ResolveTablesOrder(IEnumerable<IEntityType> tables)
        {
            Dictionary<string, List<string>> dependencyGraph = new Dictionary<string, List<string>>();
            Dictionary<string, int> inDegree = new Dictionary<string, int>();
            Dictionary<string, IEntityType> nameToEntityType = new Dictionary<string, IEntityType>();

            // Build the graph and inDegree dictionary
            foreach (var table in tables)
            {
                // Nodes are keyed by table name, so root types that share one table become a
                // single node, whose entity type is the last one seen.
                dependencyGraph[table.GetTableName()!] = new List<string>();
                inDegree[table.GetTableName()!] = 0;
                nameToEntityType[table.GetTableName()!] = table;
            }

            foreach (var table in tables)
            {
                foreach (var relation in table.GetForeignKeys())
                {
                    // Each foreign key adds an edge and adds one to the dependent's in-degree. A
                    // self-reference adds no edge, as it does not affect the order between tables.
                    if (relation.PrincipalEntityType.GetTableName() == table.GetTableName())
                    {
                        continue;
                    }
                    // Every foreign key principal must also be among the inputs, because the
                    // indexer throws KeyNotFoundException for an unknown table. Two foreign keys
                    // between the same pair of tables add two edges and two in-degree, and the
                    // loop below removes them one at a time.
                    dependencyGraph[relation.PrincipalEntityType.GetTableName()!].Add(table.GetTableName()!);
                    inDegree[table.GetTableName()!]++;
                }
            }

            var sortedTables = new List<IEntityType>();
            {
                // Process tables without dependencies (or resolved dependencies)
                var processedTables = inDegree.Keys.Where(x => inDegree[x] == 0).ToList();
                // Works one level at a time: each table taken is appended to the result, and each
                // dependent whose last pending principal was just taken joins the next level.
                while (processedTables.Count > 0)
                {
                    var nextProcessedTables = new List<string>();
                    foreach (var item in processedTables)
                    {
                        sortedTables.Add(nameToEntityType[item]);
                        foreach (var relatedTable in dependencyGraph[item])
                        {
                            inDegree[relatedTable]--;
                            if (inDegree[relatedTable] == 0)
                            {
                                nextProcessedTables.Add(relatedTable);
                            }
                        }
                    }
                    processedTables = nextProcessedTables;
                }
            }

            // Check for circular dependencies
            if (sortedTables.Count < inDegree.Count)
            {
                throw new System.Exception("Cannot resolve dependency order for all the tables in given DbContext!");
            }

            return sortedTables;
        }
    }
}
