using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using System.Linq;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.EntityFramework.IndexExtensions;

namespace UiPath.Scheduler.EntityFramework.Builders;

/// <summary>
/// Builds DbSet for <see cref="BackgroundTaskInfo{TTenantKey, TUserKey}"/>
/// </summary>
public class BackgroundTasksModelBuilder<T, TTenantKey, TUserKey> : IModelBuilder
    where T: BackgroundTaskInfo<TTenantKey, TUserKey>, new()
{
    /// <summary>
    /// Name of the table used for BackgroundTaskInfo
    /// </summary>
    internal string TableName { get; private set; }

    /// <summary>
    /// Schema of the table of the BackgroundTaskInfo
    /// </summary>
    internal string TableSchema { get; private set; } = "dbo";

    /// <summary>
    /// List of builders for other database tables related to the Background Tasks like Schedules, TaskData etc.
    /// </summary>
    private readonly List<IModelBuilder> _builders = new List<IModelBuilder>();

    private readonly Action<EntityTypeConfiguration<T>>[] _entityConfigActions;

    /// <summary>
    /// entityConfigActions may be null or empty. In that case only the default mapping is applied.
    /// </summary>
    public BackgroundTasksModelBuilder(Action<EntityTypeConfiguration<T>>[] entityConfigActions)
    {
        _entityConfigActions = entityConfigActions;
    }
    /// <summary>
    /// Configures the table name of the DbSet
    /// </summary>
    /// <param name="tableName">Name of the table in which to store <see cref="BackgroundTaskInfo{TTenantKey, TUserKey}"/></param>
    /// <returns><see cref="BackgroundTasksModelBuilder{T, TTenantKey, TUserKey}"/> object for fluent configuration</returns>
    public BackgroundTasksModelBuilder<T, TTenantKey, TUserKey> WithTableName(string tableName)
    {
        TableName = tableName;
        return this;
    }

    /// <summary>
    /// Configures the name of database schema for the DbSet
    /// </summary>
    /// <param name="schemaName">Name of table schema</param>
    /// <returns><see cref="BackgroundTasksModelBuilder{T, TTenantKey, TUserKey}"/> object for fluent configuration</returns>
    public BackgroundTasksModelBuilder<T, TTenantKey, TUserKey> WithSchema(string schemaName)
    {
        TableSchema = schemaName;
        return this;
    }

    /// <summary>
    /// Adds database table and dbSet for schedules management tables
    /// </summary>
    /// <param name="schedulesTableName">Name of the table for schedules management in database</param>
    /// <typeparam name="TSchedule">Type of table to be used in code. Should inherit from <see cref="UiPath.Scheduler.Core.Schedules.Model.ScheduleInfo{TTenantKey}"/></typeparam>
    /// <returns>builder configured for schedules</returns>
    public SchedulesModelBuilder<TSchedule, TTenantKey> AddSchedules<TSchedule>(string schedulesTableName)
            where TSchedule : UiPath.Scheduler.Core.Schedules.Model.ScheduleInfo<TTenantKey>
    {
        // Each related builder type is registered at most once. A repeated call returns the
        // existing builder and ignores the new table name.
        var found = _builders
            .OfType<SchedulesModelBuilder<TSchedule, TTenantKey>>()
            .FirstOrDefault();

        if (found == null)
        {
            // The current TableSchema is copied into the related builder when it is created, so
            // WithSchema must be called before AddSchedules for the schedules table to share the
            // schema.
            _builders.Add(found = new SchedulesModelBuilder<TSchedule, TTenantKey>(schedulesTableName, TableSchema));
        }

        return found;
    }

    /// <summary>
    /// Adds database table and dbSet for task data
    /// </summary>
    /// <param name="taskDataTableName">Name of the table for task data in database</param>
    /// <typeparam name="TTaskData">Type of table to be used in code. Should inherit from <see cref="UiPath.Scheduler.Core.BackgroundTasks.Model.TaskDataInfo{TTenantKey}"/></typeparam>
    /// <returns>builder configured for task data model</returns>
    public TaskDataModelBuilder<TTaskData, TTenantKey> AddTaskData<TTaskData>(string taskDataTableName) where TTaskData : TaskDataInfo<TTenantKey>
    {
        var found = _builders.OfType<TaskDataModelBuilder<TTaskData, TTenantKey>>().FirstOrDefault();

        if (found == null)
        {
            // Takes the current TableSchema, so WithSchema must be called before this method to
            // take effect here.
            _builders.Add(found = new TaskDataModelBuilder<TTaskData, TTenantKey>(taskDataTableName, TableSchema));
        }

        return found;
    }

    /// <summary>
    /// Adds database table and dbSet for task awaiters
    /// </summary>
    /// <param name="taskAwaitersTableName">Name of the table for task awaiters in database</param>
    /// <typeparam name="TAwaiter">Type of table to be used in code. Should inherit from <see cref="UiPath.Scheduler.Core.TaskFlows.Model.AwaiterInfo{TTenantKey}"/></typeparam>
    /// <returns>builder configured for task awaiters</returns>
    public TaskAwaitersModelBuilder<TAwaiter, TTenantKey> AddTaskAwaiters<TAwaiter>(string taskAwaitersTableName) where TAwaiter : UiPath.Scheduler.Core.TaskFlows.Model.AwaiterInfo<TTenantKey>
    {
        var found = _builders.OfType<TaskAwaitersModelBuilder<TAwaiter, TTenantKey>>().FirstOrDefault();

        if (found == null)
        {
            // Takes the current TableSchema, so WithSchema must be called before this method to
            // take effect here.
            _builders.Add(found = new TaskAwaitersModelBuilder<TAwaiter, TTenantKey>(taskAwaitersTableName, TableSchema));
        }

        return found;
    }

    /// <summary>
    /// Implementation of interface <see cref="IModelBuilder"/>
    /// </summary>
    /// <param name="modelBuilder">Database model builder</param>
    public void Build(DbModelBuilder modelBuilder)
    {
        // Both values are checked here rather than when they are set, because the fluent With*
        // calls may come in any order before Build. TableSchema starts as "dbo" and is null only
        // if WithSchema(null) was called.
        if (TableName == null)
        {
            throw new ArgumentNullException(nameof(TableName));
        }

        if (TableSchema == null)
        {
            throw new ArgumentNullException(nameof(TableSchema));
        }

        // The task table is configured before the related tables are built. The related builders
        // are then run in the order they were added.
        InternalBuild(modelBuilder);

        foreach (IModelBuilder builder in _builders)
        {
            builder.Build(modelBuilder);
        }
    }

    private void InternalBuild(DbModelBuilder modelBuilder)
    {
        //entity table mapping
        modelBuilder.Entity<T>()
            .ToTable(TableName, TableSchema);

        //configure primary key
        modelBuilder.Entity<T>()
            .HasKey(x => x.Id, config => config.IsClustered(false));

        // The primary key is declared non-clustered just above, which leaves the clustered index
        // free for the composite Status/ScheduledTime/Priority/Id index configured further down.
        modelBuilder.Entity<T>()
            .Property(x => x.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

        modelBuilder.Entity<T>()
            .Property(x => x.UniqueId)
            .IsRequired();

        // TenantKey and UserKey are not mapped to columns and are never stored in this table.
        modelBuilder.Entity<T>()
            .Ignore(t => t.TenantKey);

        modelBuilder.Entity<T>()
            .Ignore(t => t.UserKey);

        // Configure Property
        modelBuilder.Entity<T>()
            .Property(x => x.HandlerType)
            .HasMaxLength(256)
            .IsRequired();

        modelBuilder.Entity<T>()
            .Property(x => x.Arguments)
            .IsRequired();

        modelBuilder.Entity<T>()
            .Property(x => x.DeduplicationScope)
            .HasMaxLength(256);

        modelBuilder.Entity<T>()
            .Property(x => x.ActivationRequests)
            .IsRequired();

        modelBuilder.Entity<T>()
            .Property(x => x.Priority)
            .IsRequired();

        modelBuilder.Entity<T>()
            .Property(x => x.Status)
            .IsRequired();

        modelBuilder.Entity<T>()
            .Property(x => x.RequiresTransaction)
            .IsRequired();

        modelBuilder.Entity<T>()
            .Property(x => x.RetryCount)
            .IsRequired();

        modelBuilder.Entity<T>()
            .Property(x => x.CreationTime)
            .IsRequired();

        modelBuilder.Entity<T>()
            .Property(x => x.ScheduledTime)
            .IsRequired();

        // ContextProperties has no length limit, while HandlerType and DeduplicationScope are
        // capped at 256 characters.
        modelBuilder.Entity<T>()
            .Property(x => x.ContextProperties)
            .IsMaxLength();

        //indexes configurations
        String idxGroupName = $"IX_{TableName}_Status_ScheduledTime_Priority";
        // Status, ScheduledTime, Priority and Id together form the clustered index, in that column
        // order, so rows are stored sorted by status, then due time, then priority. Id is placed
        // last to make each clustered key distinct.
        modelBuilder.Entity<T>().Property(x => x.Status).HasColumnAnnotation(IndexAnnotation.AnnotationName,
            new IndexAnnotation(new IndexAttribute(idxGroupName, 1) { IsClustered = true }));
        modelBuilder.Entity<T>().Property(x => x.ScheduledTime).HasColumnAnnotation(IndexAnnotation.AnnotationName,
             new IndexAnnotation(new IndexAttribute(idxGroupName, 2) { IsClustered = true }));
        modelBuilder.Entity<T>().Property(x => x.Priority).HasColumnAnnotation(IndexAnnotation.AnnotationName,
                 new IndexAnnotation(new IndexAttribute(idxGroupName, 3) { IsClustered = true }));
        modelBuilder.Entity<T>().Property(x => x.Id).HasColumnAnnotation(IndexAnnotation.AnnotationName,
                 new IndexAnnotation(new IndexAttribute(idxGroupName, 4) { IsClustered = true }));

        String idxNameCorrelationId = $"IX_{TableName}_CorrelationId";
        // These indexes use the "IndexExtensions" annotation instead of the standard
        // IndexAnnotation so they can carry a filter. Only rows with a non-null CorrelationId are
        // indexed.
        modelBuilder.Entity<T>().Property(x => x.CorrelationId).HasColumnAnnotation("IndexExtensions",
            new ExtendedIndexAnnotation(new ExtendedIndexAttribute(idxNameCorrelationId, 1)
            {
                IsClustered = false,
                Filter = $"[{nameof(BackgroundTaskInfo<TTenantKey, TUserKey>.CorrelationId)}] IS NOT NULL"
            }
                ));

        // DeduplicationScope is column 1 and HandlerType column 2 of one filtered index. Rows
        // without a DeduplicationScope are left out of it, whatever their HandlerType.
        String idxNameDeduplicationScope = $"IX_{TableName}_DeduplicationScope_HandlerType";
        modelBuilder.Entity<T>().Property(x => x.DeduplicationScope).HasColumnAnnotation("IndexExtensions",
            new ExtendedIndexAnnotation(new ExtendedIndexAttribute(idxNameDeduplicationScope, 1)
            {
                Filter = $"[{nameof(BackgroundTaskInfo<TTenantKey, TUserKey>.DeduplicationScope)}] IS NOT NULL"
            }
                ));
        // Shares the index name with DeduplicationScope above, which makes HandlerType the second
        // key column of that same index rather than a separate one.
        modelBuilder.Entity<T>().Property(x => x.HandlerType).HasColumnAnnotation("IndexExtensions",
            new ExtendedIndexAnnotation(new ExtendedIndexAttribute(idxNameDeduplicationScope, 2)
                ));

        string idxNameScheduleId = $"IX_{TableName}_ScheduleId";
        modelBuilder.Entity<T>().Property(x => x.ScheduleId).HasColumnAnnotation("IndexExtensions",
            new ExtendedIndexAnnotation(new ExtendedIndexAttribute(idxNameScheduleId)
            {
                Filter = $"[{nameof(BackgroundTaskInfo<TTenantKey, TUserKey>.ScheduleId)}] IS NOT NULL"
            }
            ));

        string idxNameBatchId = $"IX_{TableName}_TaskFlowId";
        modelBuilder.Entity<T>().Property(x => x.TaskFlowId).HasColumnAnnotation("IndexExtensions",
           new ExtendedIndexAnnotation(new ExtendedIndexAttribute(idxNameBatchId)
            {
                Filter = $"[{nameof(BackgroundTaskInfo<TTenantKey, TUserKey>.TaskFlowId)}] IS NOT NULL"
           }
           ));

        //Optimized index for get due tasks
        modelBuilder.Entity<T>().Property(x => x.Status).HasColumnAnnotation("IndexExtensions",
            new ExtendedIndexAnnotation(new[] {
                new ExtendedIndexAttribute(idxNameDeduplicationScope){  IsIncluded = true },
                new ExtendedIndexAttribute(idxNameCorrelationId){ IsClustered = false, IsIncluded = true , Order = 1 },
                new ExtendedIndexAttribute(idxNameScheduleId){ IsIncluded = true },
                new ExtendedIndexAttribute(idxNameBatchId){ IsIncluded = true }

            }
                ));

        // Handle base class configuration
        if (!_entityConfigActions.IsNullOrEmpty())
        {
            foreach (var action in _entityConfigActions)
            {
                action.Invoke(modelBuilder.Entity<T>());
            }
        }
    }
}
