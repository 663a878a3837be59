using Abp.Zero.EntityFramework;
using System;
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Users_BypassBasicAuthRestriction : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Users_BypassBasicAuthRestriction));

        public override void Up()
        {
            AddColumn("dbo.Users", "BypassBasicAuthRestriction", c => c.Boolean(false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Users", "BypassBasicAuthRestriction");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201910031046214_Add_Users_BypassBasicAuthRestriction"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
