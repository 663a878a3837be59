namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class Add_UserId_To_Robots : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "UserId", c => c.Long());
            CreateIndex("dbo.Robots", "UserId");
            AddForeignKey("dbo.Robots", "UserId", "dbo.Users", "Id");
            Sql(@"UPDATE r
                SET r.[UserId] = u.[UserId]
                FROM [dbo].[Robots] r
                JOIN [dbo].[UserLogins] u ON u.[LoginProvider] = 'Robot' AND u.[ProviderKey] = r.[Key]
                WHERE r.[IsDeleted] = 0 AND r.[TenantId] = u.[TenantId]");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Robots", "UserId", "dbo.Users");
            DropIndex("dbo.Robots", new[] { "UserId" });
            DropColumn("dbo.Robots", "UserId");
        }
    }
}
