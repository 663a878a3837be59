/*
 * Adds an ascending composite index on TenantId, ObjectId and Name to tmcore.CustomFieldValues and
 * drops it by name on rollback. Queries that filter by tenant, then object, then field name can
 * seek on it. Queries that do not filter on TenantId, the leading column, cannot seek on it.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    [Migration(202209251000)]
    public class Migration_202209251000_Add_Index_CustomFieldValues : Migration
    {
        /// <summary>
        /// Up and Down share this name, so Down drops exactly the index that Up created.
        /// </summary>
        private const string INDEX_NAME = "IX_CustomFieldValues_TenantId_ObjectId_Name";

        public override void Up()
        {
            Create
                .Index(INDEX_NAME)
                .OnTable("CustomFieldValues")
                .InSchema("tmcore")
                .OnColumn("TenantId").Ascending()
                .OnColumn("ObjectId").Ascending()
                .OnColumn("Name").Ascending();
        }

        public override void Down()
        {
            Delete
                .Index(INDEX_NAME)
                .OnTable("CustomFieldValues")
                .InSchema("tmcore");
        }
    }
}
