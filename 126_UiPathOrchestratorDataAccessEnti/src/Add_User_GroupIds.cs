using Abp.Zero.EntityFramework;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;
using System;
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_User_GroupIds : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_User_GroupIds));

        public override void Up()
        {
            AddColumn("dbo.Users", "GroupIds", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Users", "GroupIds");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201909131510313_Add_User_GroupIds"; }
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
