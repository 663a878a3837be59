using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Update_Settings_Value_MaxLength : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AlterColumn("dbo.Settings", "Value", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.Settings", "Value", c => c.String(maxLength: 2000));
        }

        string IMigrationMetadata.Id
        {
            get { return "201906201657360_Update_Settings_Value_MaxLength"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(Update_Settings_Value_MaxLength));
    }
}
