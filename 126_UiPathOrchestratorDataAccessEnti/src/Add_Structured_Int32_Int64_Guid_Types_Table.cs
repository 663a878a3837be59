/*
 * Creates three SQL Server table types, each holding one Key column of int, bigint or
 * uniqueidentifier, for passing lists of keys as table-valued parameters; Down drops all three.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_Structured_Int32_Int64_Guid_Types_Table : DbMigration
    {
        public override void Up()
        {
            // The primary key makes a table of this type reject duplicate keys.
            Sql("CREATE TYPE [dbo].[Int32StructuredType] AS TABLE ([Key] INT NOT NULL PRIMARY KEY)");
            Sql("CREATE TYPE [dbo].[Int64StructuredType] AS TABLE ([Key] BIGINT NOT NULL PRIMARY KEY)");
            Sql("CREATE TYPE [dbo].[GuidStructuredType] AS TABLE ([Key] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY)");
        }

        public override void Down()
        {
            Sql("DROP TYPE [dbo].[Int32StructuredType]");
            Sql("DROP TYPE [dbo].[Int64StructuredType]");
            Sql("DROP TYPE [dbo].[GuidStructuredType]");
        }
    }
}
