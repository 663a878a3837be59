/*
 * FluentMigrator migration that creates the tenantmigrate schema. The later BackgroundTasks and
 * TenantMigrations migrations and the DbContext all place their objects in this schema.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TenantMigration.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202307052000, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307052000_AddTenantMigrationchema : Migration
    {
        public override void Up()
        {
            Create.Schema("tenantmigrate");
        }

        /// <summary>
        /// SQL Server drops a schema only once it is empty, so the Down steps of the
        /// higher-numbered migrations must remove its tables first.
        /// </summary>
        public override void Down()
        {
            Delete.Schema("tenantmigrate");
        }
    }
}
