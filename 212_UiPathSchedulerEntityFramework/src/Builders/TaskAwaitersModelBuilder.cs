/*
 * Builds the Entity Framework 6 code-first mapping for an awaiter entity type T. The mapping
 * covers the table name and schema, a primary key whose default SQL comes from a configurable
 * function name, the required and length-limited columns, and five named indexes. The constructor
 * or the chainable With* methods set the table name, schema and key generator. Build reads them
 * only when it runs, so they must be set before it is called with the context's DbModelBuilder.
 * Each index is declared piece by piece: every column in it gets an ExtendedIndexAttribute
 * carrying the same index name, with either a key position number or IsIncluded.
 */
using System;
using System.Data.Entity;
using System.Runtime.CompilerServices;
using UiPath.Scheduler.Core.TaskFlows;
using UiPath.Scheduler.Core.TaskFlows.Model;
using UiPath.Scheduler.EntityFramework.Extensions;
using UiPath.Scheduler.EntityFramework.IndexExtensions;

namespace UiPath.Scheduler.EntityFramework.Builders
{
    public class TaskAwaitersModelBuilder<T, TTenantKey> : IModelBuilder where T : AwaiterInfo<TTenantKey>
    {
        private string _tableSchema;
        private string _tableName;
        /// <summary>
        /// Used as the key's default SQL unless WithPKGuidGenerator replaces it; NEWID() is SQL
        /// Server's function for a new GUID.
        /// </summary>
        private string _defaultPK = "NEWID()";


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="tableSchema">Table schema</param>
        public TaskAwaitersModelBuilder(string tableName, string tableSchema)
        {
            _tableName = tableName;
            _tableSchema = tableSchema;
        }

        /// <summary>
        /// Set database schema
        /// </summary>
        /// <param name="schemaName">Schema name</param>
        /// <returns>-</returns>
        public TaskAwaitersModelBuilder<T, TTenantKey> WithSchema(string schemaName)
        {
            // Returns the same builder so calls can be chained; the new value takes effect only in
            // a later Build call.
            _tableSchema = schemaName;
            return this;
        }


        /// <summary>
        /// Set table name
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <returns>-</returns>
        public TaskAwaitersModelBuilder<T, TTenantKey> WithTableName(string tableName)
        {
            _tableName = tableName;
            return this;
        }


        /// <summary>
        /// Type of PK generator
        /// </summary>
        /// <param name="newGuidFunction">Name of function that will return new guid</param>
        /// <returns>-</returns>
        public TaskAwaitersModelBuilder<T, TTenantKey> WithPKGuidGenerator(string newGuidFunction)
        {
            // The string is stored unchecked and emitted as-is into the DynamicDefaultValueSql
            // annotation, so it must be valid SQL for the target database.
            _defaultPK = newGuidFunction;
            return this;
        }



        /// <summary>
        /// Build method implementation. Use at Context
        /// </summary>
        /// <param name="modelBuilder">DB Model Builder</param>
        public void Build(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<T>().ToTable(_tableName, _tableSchema);
            
            modelBuilder.Entity<T>().HasKey(e => e.Id);

            // The generator name goes into a column annotation rather than a direct default value,
            // so whatever reads the DynamicDefaultValueSql annotation decides how it becomes a
            // column default.
            modelBuilder.Entity<T>().Property(e => e.Id)
                        .HasColumnAnnotation("DynamicDefaultValueSql", _defaultPK);

            // TenantKey gets no column; TenantId, mapped further down, is the tenant value stored
            // in the table.
            modelBuilder.Entity<T>().Ignore(e => e.TenantKey);

            modelBuilder.Entity<T>().Property(e => e.AwaiterType).IsRequired();
            modelBuilder.Entity<T>().Property(e => e.AwaitedReference).HasMaxLength(256);
            modelBuilder.Entity<T>().Property(e => e.ContinuationOptions).IsRequired();
            modelBuilder.Entity<T>().Property(e => e.TaskFlowId).IsRequired();
            modelBuilder.Entity<T>().Property(e => e.Status).IsRequired();
            modelBuilder.Entity<T>().Property(e => e.TaskArgumentDelegateType).HasMaxLength(256);
            modelBuilder.Entity<T>().Property(e => e.CreationTime).IsRequired();

            // composite indexes
            string idx_active = "IX_" + _tableName + "_AwaitedId_Active";
            // Index names are derived from the table name at Build time, e.g. table "Awaiters"
            // gives "IX_Awaiters_AwaitedReference_Active".
            string awref_active = "IX_" + _tableName + "_AwaitedReference_Active";
            string idx_group = "IX_" + _tableName + "_GroupId_AwaitedId";
            string continuation_task_idx = "IX_" + _tableName + "_ContinuationTaskId";
            string flows_idx = "IX_" + _tableName + "_TaskFlowId_Status_AwaiterType_Active";

            // AwaitedId is key column 1 of the active index and column 2 of the group index, after
            // GroupId, and is only carried along in the other two.
            modelBuilder.Entity<T>().Property(e => e.AwaitedId)
                        .AddIndexAttributes(new[]
                        {
                            new ExtendedIndexAttribute(idx_active, 1),
                            new ExtendedIndexAttribute(idx_group, 2),
                            new ExtendedIndexAttribute(continuation_task_idx) { IsIncluded = true },
                            new ExtendedIndexAttribute(flows_idx) { IsIncluded = true }
                        });

            // The same Status filter text is attached to the active, awaited-reference and flow
            // indexes, while in the group index Status is only an included column with no filter.
            modelBuilder.Entity<T>().Property(e => e.Status).AddIndexAttributes(
                new []
                {
                    new ExtendedIndexAttribute(idx_active)
                    {
                        IsIncluded = true,
                        Filter = "[Status] IN (0, 10)"
                    },
                    new ExtendedIndexAttribute(awref_active)
                    {
                        IsIncluded = true,
                        Filter = "[Status] IN (0, 10)"
                    },
                    new ExtendedIndexAttribute(idx_group) { IsIncluded = true },
                    new ExtendedIndexAttribute(flows_idx, 2)
                    {
                        Filter = "[Status] IN (0, 10)"
                    }
                });

            // TenantId is included, never keyed, in all five indexes.
            modelBuilder.Entity<T>().KeyProperty(e => e.TenantId).AddIndexAttributes(new[]
            {
                new ExtendedIndexAttribute(idx_active){IsIncluded = true},
                new ExtendedIndexAttribute(awref_active){IsIncluded = true},
                new ExtendedIndexAttribute(idx_group){IsIncluded = true},
                new ExtendedIndexAttribute(continuation_task_idx){IsIncluded = true},
                new ExtendedIndexAttribute(flows_idx){IsIncluded = true}
            });

            // AwaiterType is the third key column of the flow index, after TaskFlowId and Status.
            modelBuilder.Entity<T>().Property(e => e.AwaiterType).AddIndexAttributes(new[]
            {
                new ExtendedIndexAttribute(idx_active){IsIncluded = true},
                new ExtendedIndexAttribute(continuation_task_idx){IsIncluded = true},
                new ExtendedIndexAttribute(flows_idx, 3)
            });

            // AwaitedReference is the sole key column of its index, and this entry adds a not-null
            // filter alongside the Status filter given for the same index above.
            modelBuilder.Entity<T>().Property(e => e.AwaitedReference).AddIndexAttributes(new[]
            {
                new ExtendedIndexAttribute(awref_active, 1) { Filter = "AwaitedReference IS NOT NULL" },
                new ExtendedIndexAttribute(continuation_task_idx){IsIncluded = true}
            });

            // GroupId leads the group index, so with AwaitedId the key order is GroupId then
            // AwaitedId, filtered to rows with a group.
            modelBuilder.Entity<T>().Property(e => e.GroupId).AddIndexAttributes(new[]
            {
                new ExtendedIndexAttribute(idx_group, 1) { Filter = "GroupId IS NOT NULL" },
                new ExtendedIndexAttribute(idx_active){IsIncluded = true},
                new ExtendedIndexAttribute(continuation_task_idx){IsIncluded = true}
            });

            // ContinuationTaskId is the only key column of its index; AwaitedId, AwaiterType,
            // AwaitedReference, GroupId and TenantId are included there.
            modelBuilder.Entity<T>().Property(e => e.ContinuationTaskId).AddIndexAttributes(new[]
            {
                new ExtendedIndexAttribute(continuation_task_idx, 1) { Filter = "ContinuationTaskId IS NOT NULL" },
                new ExtendedIndexAttribute(flows_idx){IsIncluded = true}
            });

            // TaskFlowId is key column 1 of the flow index, completing the key order TaskFlowId,
            // Status, AwaiterType.
            modelBuilder.Entity<T>().Property(e => e.TaskFlowId).AddIndexAttributes(new[]
            {
                new ExtendedIndexAttribute(flows_idx, 1)
            });

            // The delegate type and its parameters are included in the flow index but never keyed.
            modelBuilder.Entity<T>().Property(e => e.TaskArgumentDelegateType).AddIndexAttributes(new[]
            {
                new ExtendedIndexAttribute(flows_idx)
                {
                    IsIncluded = true
                }
            });
            modelBuilder.Entity<T>().Property(e => e.TaskArgumentDelegateParams).AddIndexAttributes(new[]
            {
                new ExtendedIndexAttribute(flows_idx)
                {
                    IsIncluded = true
                }
            });
        }
    }
}
