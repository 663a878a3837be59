namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Add_Column_Key_To_Users : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Column_Key_To_Users));
        
        string IMigrationMetadata.Id
        {
            get { return "201907300012257_Add_Column_Key_To_Users"; }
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
            AddColumn("dbo.Users", "Key", c => c.Guid());

            Sql(@"UPDATE [dbo].[Users] SET [Key] = NEWID();");

            CreateIndex("dbo.Users", "Key", unique: true);
        }
        
        public override void Down()
        {
            DropIndex("dbo.Users", new[] { "Key" });
            DropColumn("dbo.Users", "Key");
        }
    }
}
