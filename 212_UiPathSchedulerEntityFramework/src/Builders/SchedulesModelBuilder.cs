/*
 * Maps a schedule entity type to a database table for an Entity Framework code-first model. The
 * constructor and the chainable With methods only store the table name, schema and key-default
 * SQL. Build reads them when it configures the DbModelBuilder, so any change must come before
 * Build runs.
 */
using System.Data.Entity;
using UiPath.Scheduler.Core.Schedules.Model;

namespace UiPath.Scheduler.EntityFramework.Builders
{
    public sealed class SchedulesModelBuilder<T, TTenantKey> : IModelBuilder
        where T : ScheduleInfo<TTenantKey>
    {
        private string _tableSchema;
        private string _tableName;
        /// <summary>
        /// SQL text kept as a column annotation for the Id default; WithPKGuidGenerator replaces
        /// it.
        /// </summary>
        private string _defaultPK = "NEWID()";

        public SchedulesModelBuilder(string tableName, string tableSchema)
        {
            _tableName = tableName;
            _tableSchema = tableSchema;
        }

        public SchedulesModelBuilder<T, TTenantKey> WithSchema(string schemaName)
        {
            _tableSchema = schemaName;
            return this;
        }

        public SchedulesModelBuilder<T, TTenantKey> WithTableName(string tableName)
        {
            _tableName = tableName;
            return this;
        }

        public SchedulesModelBuilder<T, TTenantKey> WithPKGuidGenerator(string newGuidFunction)
        {
            _defaultPK = newGuidFunction;
            return this;
        }

        public void Build(DbModelBuilder modelBuilder)
        {
            // Each Entity<T>() call returns configuration for the same entity type, so these
            // separate statements add up to one mapping.
            modelBuilder.Entity<T>().ToTable(_tableName, _tableSchema);
            modelBuilder.Entity<T>()
                .HasKey(x => x.Id);

            modelBuilder.Entity<T>()
                .Property(x => x.Id)
                .HasColumnAnnotation("DynamicDefaultValueSql", _defaultPK);

            modelBuilder.Entity<T>()
                .Property(x => x.Name)
                .HasMaxLength(128)
                .IsRequired();

            modelBuilder.Entity<T>()
                .Ignore(e => e.TenantKey);

            modelBuilder.Entity<T>()
                .Property(x => x.Enabled)
                .HasColumnAnnotation("DynamicDefaultValueSql", "1")
                .IsRequired();

            modelBuilder.Entity<T>()
                .Property(x => x.HandlerType)
                .HasMaxLength(256)
                .IsRequired();

            modelBuilder.Entity<T>()
                .Property(x => x.Arguments)
                .IsRequired();

            modelBuilder.Entity<T>()
                .Property(x => x.ScheduleType)
                .IsRequired();

            modelBuilder.Entity<T>()
                .Property(x => x.Configuration)
                .IsRequired();
        }
    }
}
