using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.EntityFramework.Builders;

namespace UiPath.Scheduler.EntityFramework.Extensions
{
    public static class DbModelBuilderExtensions
    {
        /// <param name="onConfigure">An optional configuration to apply to the builder</param>
        /// <param name="entityConfigActions">Custom configuration actions to run against the built EntityTypeConfiguration</param>
        public static void ConfigureBackgroundTasks<T, TTenantKey, TUserKey>(this DbModelBuilder modelBuilder, Action<BackgroundTasksModelBuilder<T, TTenantKey, TUserKey>> onConfigure, params Action<EntityTypeConfiguration<T>>[] entityConfigActions)
            where T : BackgroundTaskInfo<TTenantKey, TUserKey>, new()
        {
            // The builder receives the entity actions at construction, and onConfigure must finish
            // before Build applies everything to the model.
            var builder = new BackgroundTasksModelBuilder<T, TTenantKey, TUserKey>(entityConfigActions);
            // onConfigure is called without a null check, so passing null throws.
            onConfigure(builder);
            builder.Build(modelBuilder);
        }

        /// <param name="tableName">Sets the table name for background task info entities</param>
        /// <param name="tableSchema">Sets the table schema for background task info entities</param>
        /// <param name="entityConfigActions">Custom configuration actions to run against the built EntityTypeConfiguration</param>
        public static void ConfigureBackgroundTasks<T, TTenantKey, TUserKey>(this DbModelBuilder modelBuilder, string tableName, string tableSchema = "dbo", params Action<EntityTypeConfiguration<T>>[] entityConfigActions)
            where T : BackgroundTaskInfo<TTenantKey, TUserKey>, new()
        {
            // Shortcut for the common case of setting only table name and schema; the schema
            // defaults to dbo.
            modelBuilder.ConfigureBackgroundTasks<T, TTenantKey, TUserKey>(
                builder => builder.WithTableName(tableName).WithSchema(tableSchema),
                entityConfigActions
            );
        }
    }
}
