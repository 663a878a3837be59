using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Robot_CredentialStores : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            Sql("EXEC sp_rename 'dbo.RobotCredentials.Password', 'PasswordKey'");
            Sql($"ALTER TABLE dbo.RobotCredentials ALTER COLUMN PasswordKey nvarchar({1024})");

            AddColumn("dbo.RobotCredentials", "ExternalName", c => c.String(maxLength: 450));
            AddColumn("dbo.RobotCredentials", "CredentialStoreId", c => c.Long(nullable: false));
            CreateIndex("dbo.RobotCredentials", "CredentialStoreId");
            AddForeignKey("dbo.RobotCredentials", "CredentialStoreId", "dbo.CredentialStores", "Id");
            Sql(@"UPDATE [dbo].[RobotCredentials]
                   SET UserName = r.UserName
                   FROM [dbo].[Robots] AS r INNER JOIN [dbo].[RobotCredentials] AS rc
                   ON r.Id = rc.RobotId");
        }

        public override void Down()
        {
            Sql("EXEC sp_rename 'dbo.RobotCredentials.PasswordKey', 'Password'");
            Sql(@"UPDATE dbo.RobotCredentials SET Password = LEFT(Password, 192)");
            Sql(@"ALTER TABLE dbo.RobotCredentials ALTER COLUMN Password nvarchar(192)");
            DropForeignKey("dbo.RobotCredentials", "CredentialStoreId", "dbo.CredentialStores");
            DropIndex("dbo.RobotCredentials", new[] { "CredentialStoreId" });
            DropColumn("dbo.RobotCredentials", "CredentialStoreId");
            DropColumn("dbo.RobotCredentials", "ExternalName");
        }

        string IMigrationMetadata.Id
        {
            get { return "201907102351498_Add_Robot_CredentialStores"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        readonly ResourceManager Resources = new ResourceManager(typeof(Add_Robot_CredentialStores));
    }
}
