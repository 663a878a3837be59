/*
 * Creates the tmcore.Parameters table, which stores a Name, a DefaultValue and an optional Hint
 * for rows keyed by ObjectId and ObjectType and scoped by TenantId and ProjectId. Up creates the
 * table and applies the shared fast-GUID helper to Id. It then adds a unique constraint on the
 * name per object and type, and an index over ObjectId, ObjectType, TenantId and ProjectId. Down
 * undoes these steps in reverse order.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202306190000)]
    [ExcludeFromCodeCoverage]
    public class Migration_202306190000_TestCaseParameters_Initial : Migration
    {
        private const string IndexName = "IX_Parameters_ObjectId_ProjectId_TenantId_ObjectType";

        public override void Up()
        {
            Create.Table("Parameters")
                     .InSchema("tmcore")
                     .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
                     .WithColumn("Name")
                     .AsCustom("nvarchar(250)COLLATE Latin1_General_CI_AS")
                     .WithColumn("DefaultValue")
                     .AsString(int.MaxValue)
                     .WithColumn("Hint")
                     .AsString(int.MaxValue)
                     .Nullable()
                     .WithColumn("ObjectType").AsInt32().NotNullable()
                     .WithColumn("ObjectId").AsGuid().NotNullable()
                     .WithColumn("TenantId").AsGuid().NotNullable()
                     .WithColumn("ProjectId").AsGuid().NotNullable()
                     .WithColumn("Created").AsDateTime().NotNullable()
                     .WithColumn("CreatedBy").AsGuid().NotNullable()
                     .WithColumn("Updated").AsDateTime().NotNullable()
                     .WithColumn("UpdatedBy").AsGuid().NotNullable();

            this.AddFastGuidForColumn("tmcore", "Parameters", "Id");

            Create.UniqueConstraint("UC_Name_ObjectId_ObjectType").OnTable("Parameters").WithSchema("tmcore").Columns(new string[] { "Name", "ObjectId", "ObjectType" });


            Create.Index(IndexName)
                .OnTable("Parameters")
                .InSchema("tmcore")
                .OnColumn("ObjectId").Ascending()
                .OnColumn("ObjectType").Ascending()
                .OnColumn("TenantId").Ascending()
                .OnColumn("ProjectId").Ascending();
        }

        public override void Down()
        {
            Delete.Index(IndexName).OnTable("Parameters").InSchema("tmcore");
            this.RemoveFastGuidForColumn("tmcore", "Parameters", "Id");
            // Dropping the table also removes the unique constraint, which has no separate delete
            // step.
            Delete.Table("Parameters").InSchema("tmcore");
        }
    }
}
