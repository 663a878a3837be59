/*
 * Adds a required, unique Key column to dbo.Tenants: existing rows first get a NEWID() value, keys
 * kept in an optional __TenantKeys table then replace those by matching Id, and the unique index
 * is built last.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_Key_To_Tenants : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Tenants", "Key", c => c.String(nullable: false, maxLength: 128, defaultValueSql: "NEWID()"));
            Sql(
@"
IF EXISTS (SELECT TOP 1 1 FROM [sysobjects] WHERE [name] = '__TenantKeys' and [xtype] = 'U')
BEGIN
	UPDATE t
	SET t.[Key] = x.[Key]
	FROM [Tenants] t
	JOIN [__TenantKeys] x ON t.[Id] = x.[Id]
END");
            CreateIndex("dbo.Tenants", "Key", unique: true, name: "UX_Tenants_Key");
        }
        
        public override void Down()
        {
            // The index goes first, since the column can't be dropped while an index uses it.
            DropIndex("dbo.Tenants", "UX_Tenants_Key");
            DropColumn("dbo.Tenants", "Key");
        }
    }
}
