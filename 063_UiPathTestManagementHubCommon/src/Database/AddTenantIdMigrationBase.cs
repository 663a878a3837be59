/*
 * Adds a required TenantId column to a subclass's table and stamps every existing row with the
 * configured default tenant key.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Common.Database
{
    public abstract class AddTenantIdMigrationBase : Migration
    {
        private readonly MigrationSettings _settings;

        protected abstract string TableName { get; }
        protected abstract string SchemaName { get; }


        /// <summary>
        /// Throws at construction when settings is null, so Up can always read the default tenant
        /// key.
        /// </summary>
        protected AddTenantIdMigrationBase(MigrationSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public override void Up()
        {
            Create.Column("TenantId")
                .OnTable(TableName)
                .InSchema(SchemaName)
                .AsGuid()
                .Nullable();

            // Must run between adding the nullable column and making it not null; rows left with a
            // null value would block the NOT NULL change.
            Update.Table(TableName)
                .InSchema(SchemaName)
                .Set(new { TenantId = _settings.DefaultTenantKey })
                .AllRows();

            Alter.Column("TenantId")
                .OnTable(TableName)
                .InSchema(SchemaName)
                .AsGuid()
                .NotNullable();
        }

        public override void Down()
        {
            Delete.Column("TenantId")
                .FromTable(TableName)
                .InSchema(SchemaName);
        }
    }
}
