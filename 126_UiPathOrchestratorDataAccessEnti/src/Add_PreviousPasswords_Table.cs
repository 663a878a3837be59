using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_PreviousPasswords_Table : DbMigration, IMigrationMetadata
    {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_PreviousPasswords_Table));
        
        string IMigrationMetadata.Id
        {
            get { return "201803141500529_Add_PreviousPasswords_Table"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "dbo.PreviousPasswords",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(),
                        UserId = c.Long(nullable: false),
                        CreationTime = c.DateTime(),
                        Password = c.String(),
                        TenantId = c.Int(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiPreviousPassword_MayHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Users", t => t.UserId, cascadeDelete: true)
                .Index(t => t.UserId);

        }
        
        public override void Down()
        {
            DropForeignKey("dbo.PreviousPasswords", "UserId", "dbo.Users");
            DropIndex("dbo.PreviousPasswords", new[] { "UserId" });
            DropTable("dbo.PreviousPasswords",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiPreviousPassword_MayHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
