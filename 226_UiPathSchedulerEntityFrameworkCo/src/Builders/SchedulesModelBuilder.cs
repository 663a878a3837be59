/*
 * Maps a schedule entity type onto a database table for EF Core. The constructor sets the table
 * and schema, and the chainable With methods can change them or the key default. Build then reads
 * these fields at call time, so any With calls must come before it. Build sets Id as the key,
 * gives it a default, adds length and required limits, and leaves TenantKey unmapped.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Schedules.Model;

namespace UiPath.Scheduler.EntityFrameworkCore.Builders
{
    public sealed class SchedulesModelBuilder<T, TTenantKey> : IModelBuilder
        where T : ScheduleInfo<TTenantKey>
    {
        private string _tableSchema;
        private string _tableName;
        /// <summary>
        /// Raw SQL expression the database runs to fill Id on insert; NEWID() is a SQL Server
        /// function, and WithPKGuidGenerator can supply another.
        /// </summary>
        private string _defaultPK = "NEWID()";

        public SchedulesModelBuilder(string tableName, string tableSchema)
        {
            _tableName = tableName;
            _tableSchema = tableSchema;
        }

        /// <summary>
        /// Each With method overwrites one field and returns the same instance, so calls chain and
        /// the last value wins.
        /// </summary>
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


        public void Build(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<T>().ToTable(_tableName, _tableSchema);

            // The key constraint name comes from the table name, e.g. table "Schedules" gives
            // "PK_Schedules".
            modelBuilder.Entity<T>()
                .HasKey(x => x.Id)
                .HasName("PK_" + _tableName);

            modelBuilder.Entity<T>()
                .Property(x => x.Id)
                .HasDefaultValueSql(_defaultPK);

            modelBuilder.Entity<T>()
                .Property(x => x.Name)
                .HasMaxLength(128)
                .IsRequired();

            // Schedules may have no tenant, so this column accepts nulls.
            modelBuilder.Entity<T>()
                .Property(x => x.TenantId)
                .IsRequired(false);

            // TenantKey gets no column and is never stored.
            modelBuilder.Entity<T>()
                .Ignore(x => x.TenantKey);

            modelBuilder.Entity<T>()
                .Property(x => x.Enabled)
                .HasDefaultValue(true)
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
