/*
 * FluentMigrator migration that creates the tmdp schema and the DataProtectionKeys table, with a
 * unique, non-null friendly name and a database-side id default. Down removes both.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence.Migrations;

[Tags("V1")]
[Migration(202101211600, TransactionBehavior.Default)]
[Tags("Development", "Staging", "Production")]
public class Migrations202101211600AddDataProtectionKeys : Migration
{
    public override void Up()
    {
        Create.Schema("tmdp");
        
        Create.Table("DataProtectionKeys")
            .InSchema("tmdp")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("Xml").AsString(int.MaxValue).NotNullable()
            .WithColumn("FriendlyName").AsString().Unique("UC_FriendlyName").NotNullable();
        
        // The default calls dbo.FastGuid, which must already exist in the database. The later
        // FastGuidSeq migration refers to this constraint by the name DF_DataProtectionKeys_Id.
        Execute.Sql(@"
                    ALTER TABLE [tmdp].[DataProtectionKeys] ADD CONSTRAINT DF_DataProtectionKeys_Id DEFAULT (dbo.FastGuid(NEWID())) FOR Id
                ");
    }

    public override void Down()
    {
        // The table is dropped first because SQL Server will not drop a schema that still contains
        // objects.
        Delete.Table("DataProtectionKeys").InSchema("tmdp");
        Delete.Schema("tmdp");
    }
}
