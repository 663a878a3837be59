/*
 * Reads the JSON "IndexExtensions" column annotations from create-table, alter-column and
 * add-column operations and turns them into index operations that the base migration generator
 * then writes. Old values on altered columns become DropIndexOperations, and new values become
 * CreateIndexOperations. Both are built by GenerateCreateIndexOperations, which groups entries per
 * table by index name, orders key columns by Order, joins filters with AND and collects included
 * columns. The final list puts the drops first, then the original operations, then the creates.
 * Indexes carrying a filter or included columns are written with anonymousArguments, which
 * ExtendedIndexSqlGenerator turns into INCLUDE and WHERE clauses.
 */
using System.Data.Common;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;
using System.Linq;
using System.Collections.Generic;
using UiPath.Scheduler.EntityFramework.CodeGenerationExtensions;
using UiPath.Scheduler.EntityFramework.Extensions;
using Newtonsoft.Json;

namespace UiPath.Scheduler.EntityFramework.IndexExtensions
{
    public class ExtendedIndexCodeGenerator : ExtendedBaseCSharpCodeGenerator
    {
        protected override string Generate(IEnumerable<MigrationOperation> operations, string @namespace,
            string className)
        {
            // The operations are materialized once because they are enumerated several times and
            // handed on to the base generator. The CREATE TABLE query below stays lazy and is only
            // run when it is concatenated and listed further down.
            List<MigrationOperation> operationList = operations.ToList();
            
            // CREATE TABLE
            var columnDefs = operationList.OfType<CreateTableOperation>()
                .Where(ac => ac.Columns.Any(column => column.Annotations.ContainsKey("IndexExtensions")))
                .Select(t => new TableColumnDef
                {
                    TableName = t.Name,
                    IndexedColumns = t.Columns.Where(c => c.Annotations.ContainsKey("IndexExtensions"))
                        .Select(cm => new ColumnDef
                        {
                            Column = cm,
                            Annotation =
                                JsonConvert.DeserializeObject<ExtendedIndexAnnotation>(
                                    cm.Annotations["IndexExtensions"].NewValue.ToString())
                        })
                });

            // ALTER COLUMN
            var alterColumns = operationList.OfType<AlterColumnOperation>()
                .Where(aco => aco.Column.Annotations.ContainsKey("IndexExtensions")).ToList();

            // For each altered column, the new annotation value becomes Annotation and the old
            // value becomes DroppedAnnotation, each null when that side is missing. For example, a
            // newly added annotation has no OldValue, so nothing is dropped for it. ToList parses
            // the JSON now, before GenerateCreateIndexOperations strips the annotation from these
            // same columns.
            var alteredColumnDefs = alterColumns.Select(aco => new
                {
                    TableName = aco.Table,
                    IndexedColumn = new ColumnDef
                    {
                        Column = aco.Column,
                        Annotation =
                            aco.Column.Annotations["IndexExtensions"].NewValue != null
                            ? JsonConvert.DeserializeObject<ExtendedIndexAnnotation>(
                                aco.Column.Annotations["IndexExtensions"].NewValue.ToString())
                            : null,
                        DroppedAnnotation =
                            aco.Column.Annotations["IndexExtensions"].OldValue != null
                            ? JsonConvert
                                .DeserializeObject<ExtendedIndexAnnotation>(
                                    aco.Column.Annotations["IndexExtensions"].OldValue.ToString())
                            : null,
                    }
                })
                .ToList();

            // Only the old annotations are grouped here, one TableColumnDef per table, and they
            // are fed to the same builder as the creates.
            List<TableColumnDef> droppedIndexesGroupedByTable = alteredColumnDefs
                .Where(atco => atco.IndexedColumn.DroppedAnnotation != null)
                .GroupBy(atco => atco.TableName)
                .Select(g => new TableColumnDef
                {
                    TableName = g.Key,
                    IndexedColumns = g.Select(ge => new ColumnDef
                    {
                        Column = ge.IndexedColumn.Column,
                        Annotation = ge.IndexedColumn.DroppedAnnotation
                    })
                })
                .ToList();

            // Each index built from the old annotations is wrapped in a DropIndexOperation with
            // the same name and table, keyed by index name.
            Dictionary<string, DropIndexOperation> dropOperations = GenerateCreateIndexOperations(droppedIndexesGroupedByTable)
                .ToDictionary(kv => kv.Key, kv => new DropIndexOperation(kv.Value) {Name = kv.Value.Name, Table = kv.Value.Table});

            // The inverse AlterColumnOperation columns also carry the annotation, so it is removed
            // from them as well. GenerateCreateIndexOperations removes it only from the forward
            // columns it processes.
            alterColumns.Where(aco => aco.Inverse is AlterColumnOperation).ToList()
                .ForEach(aco => (aco.Inverse as AlterColumnOperation).Column.Annotations.Remove("IndexExtensions"));

            // ADD COLUMN
            var addedColumnDefs = operationList.OfType<AddColumnOperation>()
                .Where(ac => ac.Column.Annotations.ContainsKey("IndexExtensions"))
                .Select(aco => new
                {
                    TableName = aco.Table,
                    IndexedColumn = new ColumnDef
                    {
                        Column = aco.Column,
                        Annotation =
                            JsonConvert.DeserializeObject<ExtendedIndexAnnotation>(
                                aco.Column.Annotations["IndexExtensions"].NewValue.ToString()),
                    }
                });

            // Altered columns that still have a new annotation are combined with added columns and
            // grouped by table.
            var columnOperationsGroupedByTable = alteredColumnDefs.Where(atco => atco.IndexedColumn.Annotation != null).Concat(addedColumnDefs)
                .GroupBy(ats => ats.TableName)
                .Select(g => new TableColumnDef(){ TableName = g.Key, IndexedColumns = g.Select(ge => ge.IndexedColumn)});

            // CREATE TABLE groups come first. ToList runs all the lazy queries here, including the
            // JSON parsing for created tables.
            List<TableColumnDef> allColumnOperationsGroupedByTable = columnDefs.Concat(columnOperationsGroupedByTable).ToList();

            var createOperations = GenerateCreateIndexOperations(allColumnOperationsGroupedByTable);

            // Drops run before the original operations and creates run after them. So if an
            // altered column's index keeps its name but changes its filter, the migration drops
            // the old index, alters the column, then recreates the index.
            var allOperations = new List<MigrationOperation>(dropOperations.Count + operationList.Count + createOperations.Count);
            allOperations.AddRange(dropOperations.Values);
            allOperations.AddRange(operationList);
            allOperations.AddRange(createOperations.Values);
            return base.Generate(allOperations, @namespace, className);
        }

        /// <summary>
        /// Only indexes with a Filter or Include argument are written here, for example
        /// CreateIndex("dbo.T", new[] { "A" }, unique: true, name: "IX_A", anonymousArguments: new
        /// { Filter = "[A] IS NOT NULL", Include = "[C]" }). All other indexes are left to the base
        /// generator.
        /// </summary>
        protected override void Generate(
            CreateIndexOperation createIndexOperation,
            IndentedTextWriter writer)
        {
            if (createIndexOperation.AnonymousArguments.ContainsKey("Filter") ||
                createIndexOperation.AnonymousArguments.ContainsKey("Include"))
            {
                writer.Write("CreateIndex(");
                writer.Write(Quote(createIndexOperation.Table));
                writer.Write(", ");
                writer.Write("new[] { ");
                writer.Write(createIndexOperation.Columns.Join(Quote, ", "));
                writer.Write(" }");
                WriteIndexParameters(createIndexOperation, writer);
                writer.WriteLine(");");
            }
            else
            {
                base.Generate(createIndexOperation, writer);
            }
        }

        #region Private methods

        /// <summary>
        /// Builds one CreateIndexOperation per index name. Operations are keyed by name alone, so
        /// entries with the same name from a later group add columns to the existing operation.
        /// That operation keeps the table, clustering and uniqueness taken from the first entry
        /// seen.
        /// </summary>
        private Dictionary<string, CreateIndexOperation> GenerateCreateIndexOperations(
            List<TableColumnDef> allColumnOperationsGroupedByTable)
        {
            var createOperations = new Dictionary<string, CreateIndexOperation>();

            foreach (TableColumnDef group in allColumnOperationsGroupedByTable)
            {
                // Flattens each column's annotation into one entry per declared index, paired with
                // its column, and groups the entries by index name.
                var indexNameGroup =
                    group
                        .IndexedColumns
                        .SelectMany(columnWithIndices =>
                            columnWithIndices.Annotation.Indexes.Select(fid => new { IndexColumn = columnWithIndices.Column, IndexAttribute = fid, IndexName = fid.Name }))
                        .GroupBy(indexPerColumn => indexPerColumn.IndexName).ToList();

                foreach (var ipcs in indexNameGroup)
                {
                    // A group in which every entry is an included column is skipped whole. The
                    // index would have no key column, and those columns keep their annotation.
                    if (!ipcs.All(ndx => ndx.IndexAttribute.IsIncluded))
                    {
                        var orderedByIndex = ipcs.ToList();
                        // Key columns follow ascending Order. List.Sort is not stable, so entries
                        // with equal Order may come out in either order.
                        orderedByIndex.Sort((obj1, obj2) => obj1.IndexAttribute.Order.CompareTo(obj2.IndexAttribute.Order));
                        foreach (var ton in orderedByIndex)
                        {
                            var skl = ton.IndexAttribute;
                            var indexName = skl.Name;

                            if (string.IsNullOrEmpty(indexName))
                            {
                                throw new System.ArgumentException("Index must have an explicit name.");
                            }

                            CreateIndexOperation indexOperation;
                            // The first entry for a name creates the operation, and later entries
                            // for that name only add columns, filters and includes to it.
                            if (!createOperations.TryGetValue(indexName, out indexOperation)) //if not defined create it
                            {
                                indexOperation = new CreateIndexOperation
                                {
                                    Table = group.TableName,
                                    IsClustered = skl.IsClustered,
                                    IsUnique = skl.IsUnique,
                                    Name = indexName
                                };

                                createOperations.Add(indexName, indexOperation);
                            }

                            string filter = skl.Filter;
                            // Filters from several columns are joined. For example, "[A] IS NOT
                            // NULL" and then "[B] > 0" give "[A] IS NOT NULL AND [B] > 0".
                            if (!string.IsNullOrEmpty(filter))
                            {
                                object existingFilter;
                                if (indexOperation.AnonymousArguments.TryGetValue("Filter", out existingFilter))
                                {
                                    indexOperation.AnonymousArguments["Filter"] = $"{existingFilter} AND {filter}";
                                }
                                else
                                {
                                    indexOperation.AnonymousArguments.Add("Filter", filter);
                                }
                            }

                            // Included columns are collected as a bracketed, comma-separated list,
                            // such as "[C], [D]". Every other entry becomes a key column.
                            if (skl.IsIncluded)
                            {
                                object existingInclude;
                                if (indexOperation.AnonymousArguments.TryGetValue("Include", out existingInclude))
                                {
                                    indexOperation.AnonymousArguments["Include"] = $"{existingInclude}, [{ton.IndexColumn.Name}]";
                                }
                                else
                                {
                                    indexOperation.AnonymousArguments.Add("Include", ($"[{ton.IndexColumn.Name}]"));
                                }
                            }
                            else
                            {
                                indexOperation.Columns.Add(ton.IndexColumn.Name);
                            }

                            // Dropping the annotation from the ColumnModel keeps the base
                            // generator from writing it into the migration. This changes the
                            // column inside the original operation.
                            if (ton.IndexColumn.Annotations.ContainsKey("IndexExtensions"))
                            {
                                ton.IndexColumn.Annotations.Remove("IndexExtensions");
                            }
                        }
                    }
                }
            }

            return createOperations;
        }

        /// <summary>
        /// Writes the optional named arguments after the column array, in the same style as the
        /// base CreateIndex call. The name is emitted only when it differs from the default index
        /// name.
        /// </summary>
        private void WriteIndexParameters(
            CreateIndexOperation createIndexOperation,
            IndentedTextWriter writer)
        {
            if (createIndexOperation.IsUnique)
            {
                writer.Write(", unique: true");
            }
            if (createIndexOperation.IsClustered)
            {
                writer.Write(", clustered: true");
            }
            if (!createIndexOperation.HasDefaultName)
            {
                writer.Write(", name: ");
                writer.Write(Quote(createIndexOperation.Name));
            }

            object filter;
            createIndexOperation.AnonymousArguments.TryGetValue("Filter", out filter);
            object include;
            createIndexOperation.AnonymousArguments.TryGetValue("Include", out include);

            // Filter always comes before Include, and an argument that is absent is left out
            // entirely. The anonymous object is written only when at least one of them is present.
            if (filter != null || include != null)
            {
                writer.Write(", anonymousArguments: new { ");
                if (filter != null)
                {
                    writer.Write("Filter = \"");
                    writer.Write(filter.ToString());
                    writer.Write("\"");
                }

                if (include != null)
                {
                    if (filter != null)
                    {
                        writer.Write(", ");
                    }

                    writer.Write("Include = \"");
                    writer.Write(include.ToString());
                    writer.Write("\"");
                }

                writer.Write(" }");
            }
        }

        #endregion

        /// <summary>
        /// Annotation holds the new index annotation and DroppedAnnotation the old one.
        /// DroppedAnnotation is set only for altered columns.
        /// </summary>
        private class ColumnDef
        {
            public ColumnModel Column { get; set; }

            public ExtendedIndexAnnotation Annotation { get; set; }

            public ExtendedIndexAnnotation DroppedAnnotation { get; set; }
        }

        /// <summary>
        /// IndexedColumns may be a lazy sequence that is evaluated each time it is enumerated.
        /// </summary>
        private class TableColumnDef
        {
            public string TableName { get; set; }

            public IEnumerable<ColumnDef> IndexedColumns { get; set; }
        }
    }
}
