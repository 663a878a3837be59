/*
 * Swaps the BulkEntityId table type, keyed by BIGINT, for VariantStructuredType, keyed by
 * SQL_VARIANT; Down swaps them back.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Resources;

    public sealed partial class Add_Structured_SqlVariant_Type_Table : DbMigration
    {
        public override void Up()
        {
            this.Sql("DROP TYPE [dbo].[BulkEntityId]");
            // The primary key makes each Key value in a passed table distinct.
            this.Sql("CREATE TYPE [dbo].[VariantStructuredType] AS TABLE ([Key] SQL_VARIANT NOT NULL PRIMARY KEY)");
        }

        public override void Down()
        {
            this.Sql("DROP TYPE [dbo].[VariantStructuredType]");
            this.Sql("CREATE TYPE [dbo].[BulkEntityId] AS TABLE (EntityId BIGINT NOT NULL PRIMARY KEY)");
        }
    }
}
