/*
 * Maps a background task entity to a relational table with a fixed key, column rules and indexes,
 * using SQL Server features. The first overload lets a caller configure a
 * BackgroundTasksModelBuilder through a callback and then builds it. That build calls the second
 * overload for the task table and then configures any schedule tables. The second overload can
 * also be called directly with a table name and schema.
 */
using Microsoft.EntityFrameworkCore;
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.EntityFrameworkCore.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace UiPath.Scheduler.EntityFrameworkCore.Extensions
{
    public static class ModelBuilderExtensions
    {
        public static ModelBuilder ConfigureBackgroundTasks<T, TTenantKey, TUserKey>(this ModelBuilder modelBuilder, Action<BackgroundTasksModelBuilder<T, TTenantKey, TUserKey>> onConfigure, params Action<EntityTypeBuilder<T>>[] entityConfigActions)
            where T : BackgroundTaskInfo<TTenantKey, TUserKey>, new()
        {
            var builder = new BackgroundTasksModelBuilder<T, TTenantKey, TUserKey>(entityConfigActions);
            // The callback must set a table name, or Build throws ArgumentNullException.
            onConfigure(builder);
            builder.Build(modelBuilder);
            return modelBuilder;
        }

        public static ModelBuilder ConfigureBackgroundTasks<T>(this ModelBuilder modelBuilder, string tableName, string tableSchema = "dbo", params Action<EntityTypeBuilder<T>>[] entityConfigActions)
            where T : class, IBackgroundTaskInfo, new()
        {
            modelBuilder.Entity<T>().ToTable(tableName, tableSchema);

            // The primary key is non-clustered so that the clustered index can be the queue index
            // below. For tableName BackgroundTasks, the key is named PK_BackgroundTasks.
            modelBuilder.Entity<T>().HasKey(x => x.Id)
                .IsClustered(false)
                .HasName("PK_" + tableName);
            // The database assigns Id on insert, starting at 1 and counting up by 1.
            modelBuilder.Entity<T>().Property(x => x.Id).UseIdentityColumn(1, 1);
            modelBuilder.Entity<T>().Property(x => x.UniqueId).IsRequired(true);

            // TenantKey and UserKey get no columns.
            modelBuilder.Entity<T>().Ignore(t => t.TenantKey);
            modelBuilder.Entity<T>().Ignore(t => t.UserKey);
            modelBuilder.Entity<T>().Property(x => x.HandlerType).HasMaxLength(256).IsRequired(true);
            modelBuilder.Entity<T>().Property(x => x.Arguments).IsRequired(true);

            modelBuilder.Entity<T>().Property(x => x.DeduplicationScope).HasMaxLength(256);
            modelBuilder.Entity<T>().Property(x => x.ActivationRequests).HasDefaultValue(0).IsRequired(true);
            modelBuilder.Entity<T>().Property(x => x.Priority).IsRequired(true);
            modelBuilder.Entity<T>().Property(x => x.Status).IsRequired(true);
            modelBuilder.Entity<T>().Property(x => x.RequiresTransaction).HasDefaultValue(false).IsRequired(true);
            modelBuilder.Entity<T>().Property(x => x.RetryCount).HasDefaultValue(0).IsRequired(true);
            modelBuilder.Entity<T>().Property(x => x.CreationTime).IsRequired(true);
            modelBuilder.Entity<T>().Property(x => x.ScheduledTime).IsRequired(true);

            // Rows are physically ordered by Status, ScheduledTime, Priority and then Id, and Id
            // keeps each key distinct. The name leaves out Id; for BackgroundTasks it is
            // IX_BackgroundTasks_Status_ScheduledTime_Priority.
            modelBuilder.Entity<T>()
                .HasIndex(x => new { x.Status, x.ScheduledTime, x.Priority, x.Id })
                .IsClustered(true)
                .HasDatabaseName("IX_" + tableName + "_Status_ScheduledTime_Priority");

            // Each of the three filtered indexes covers only rows where its lookup column is
            // non-null. Each carries Status as an included column, so a lookup can read the status
            // from the index alone.
            modelBuilder.Entity<T>()
                .HasIndex(x => x.CorrelationId).IncludeProperties(x => x.Status)
                .HasDatabaseName("IX_" + tableName + "_CorrelationId")
                .HasFilter("[CorrelationId] IS NOT NULL");

            modelBuilder.Entity<T>()
                .HasIndex(x => new { x.DeduplicationScope, x.HandlerType }).IncludeProperties(x => x.Status)
                .HasDatabaseName("IX_" + tableName + "_DeduplicationScope_HandlerType")
                .HasFilter("[DeduplicationScope] IS NOT NULL");

            var tableNameForIndex = "IX_" + tableName + "_ScheduleId";
            modelBuilder.Entity<T>().HasIndex(x => x.ScheduleId).IncludeProperties(x => x.Status)
                .HasDatabaseName(tableNameForIndex)
                .HasFilter("[ScheduleId] IS NOT NULL");

            // Caller actions run after all the defaults, so they can add to or override any
            // setting above. Nothing runs when no actions are given.
            if (!entityConfigActions.IsNullOrEmpty())
            {
                foreach (var entityConfigAction in entityConfigActions)
                {
                    entityConfigAction(modelBuilder.Entity<T>());
                }
            }

            return modelBuilder;
        }
    }
}
