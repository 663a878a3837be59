/*
 * Collects the settings for mapping a background task entity and any schedule tables that depend
 * on it, then applies them all to an Entity Framework model in one Build call. WithTableName and
 * WithSchema set the main table. AddSchedules registers child builders that share the schema.
 * Build configures the task entity first and then runs each child builder in the order it was
 * added.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;

namespace UiPath.Scheduler.EntityFrameworkCore.Builders
{
    public class BackgroundTasksModelBuilder<T, TTenantKey, TUserKey> : IModelBuilder
        where T : class, IBackgroundTaskInfo, new()
    {
        internal string TableName { get; private set; }
        /// <summary>
        /// Defaults to dbo, and WithSchema can override it; Build throws if it is null.
        /// </summary>
        internal string TableSchema { get; private set; } = "dbo";
        private readonly Action<EntityTypeBuilder<T>>[] _entityConfigActions;
        private readonly List<IModelBuilder> _builders = new List<IModelBuilder>();

        public BackgroundTasksModelBuilder(Action<EntityTypeBuilder<T>>[] entityConfigActions)
        {
            _entityConfigActions = entityConfigActions;
        }

        public BackgroundTasksModelBuilder<T, TTenantKey, TUserKey> WithTableName(string tableName)
        {
            TableName = tableName;
            return this;
        }

        public BackgroundTasksModelBuilder<T, TTenantKey, TUserKey> WithSchema(string schemaName)
        {
            TableSchema = schemaName;
            return this;
        }

        /// <summary>
        /// If a builder for this schedule type is already registered, it is returned, so a second
        /// call keeps the first table name.
        /// </summary>
        public SchedulesModelBuilder<TSchedule, TTenantKey> AddSchedules<TSchedule>(string schedulesTableName)
            where TSchedule : ScheduleInfo<TTenantKey>
        {
            var existing = _builders.OfType<SchedulesModelBuilder<TSchedule, TTenantKey>>().FirstOrDefault();
            if (existing == null)
            {
                // The schema is read at this point, so calling WithSchema after AddSchedules
                // leaves this child builder on the earlier schema.
                existing = new SchedulesModelBuilder<TSchedule, TTenantKey>(schedulesTableName, TableSchema);
                _builders.Add(existing);
            }
            return existing;
        }

        public void Build(ModelBuilder modelBuilder)
        {
            // WithTableName must be called before Build, because there is no default table name.
            if (TableName == null)
            {
                throw new ArgumentNullException(nameof(TableName));
            }

            if (TableSchema == null)
            {
                throw new ArgumentNullException(nameof(TableSchema));
            }

            modelBuilder.ConfigureBackgroundTasks<T>(TableName, TableSchema, _entityConfigActions);

            foreach (var builder in _builders)
            {
                builder.Build(modelBuilder);
            }
        }
    }
}
