using System.Data.Entity;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.EntityFramework.Extensions;
using UiPath.Scheduler.EntityFramework.IndexExtensions;

namespace UiPath.Scheduler.EntityFramework.Builders
{
    /// <summary>
    /// Maps a task data entity type to its table: key with a SQL default, required columns and the
    /// filtered indexes that the task data store looks rows up by (reference within a tenant, task
    /// flow).
    /// </summary>
    public class TaskDataModelBuilder<T, TTenantKey> : IModelBuilder where T : TaskDataInfo<TTenantKey>
    {
        private readonly string _tableName;
        private readonly string _tableSchema;

        public TaskDataModelBuilder(string tableName, string tableSchema)
        {
            _tableName = tableName;
            _tableSchema = tableSchema;
        }

        public void Build(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<T>().ToTable(_tableName, _tableSchema);
            modelBuilder.Entity<T>().HasKey(e => e.Id);
            modelBuilder.Entity<T>().Property(e => e.Id)
                        .HasColumnAnnotation("DynamicDefaultValueSql", "NEWID()");
            modelBuilder.Entity<T>().Ignore(e => e.TenantKey);

            modelBuilder.Entity<T>().Property(e => e.TaskType).IsRequired();
            modelBuilder.Entity<T>().Property(e => e.Name).HasMaxLength(256);
            modelBuilder.Entity<T>().Property(e => e.Reference).HasMaxLength(256);
            modelBuilder.Entity<T>().Property(e => e.IsCancellationRequested).IsRequired();
            modelBuilder.Entity<T>().Property(e => e.CreationTime).IsRequired();

            string referenceIdx = "IX_" + _tableName + "_Reference";
            string taskFlowIdx = "IX_" + _tableName + "_TaskFlowId";

            modelBuilder.Entity<T>().Property(e => e.Reference).AddIndexAttributes(
                new ExtendedIndexAttribute(referenceIdx, 1) { Filter = "Reference IS NOT NULL" });
            modelBuilder.Entity<T>().KeyProperty(e => e.TenantId).AddIndexAttributes(
                new ExtendedIndexAttribute(referenceIdx) { IsIncluded = true });
            modelBuilder.Entity<T>().Property(e => e.TaskFlowId).AddIndexAttributes(
                new ExtendedIndexAttribute(taskFlowIdx, 1) { Filter = "TaskFlowId IS NOT NULL" });
        }
    }
}
