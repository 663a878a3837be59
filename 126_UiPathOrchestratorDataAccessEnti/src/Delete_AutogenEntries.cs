namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler; 
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources; 
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Delete_AutogenEntries : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Delete_AutogenEntries));
        
        public override void Up()
        {
            Sql("update [dbo].[Users] set [Name] = '' where [Name] = 'autogenField'");
            Sql("update [dbo].[Users] set [Surname] = '' where [Surname] = 'autogenField'");
            Sql("update [dbo].[Users] set [EmailAddress] = '' where [EmailAddress] like '%@autogen.com'");
        }
        
        public override void Down()
        {
            Sql("update [dbo].[Users] set [EmailAddress] = concat(lower(newid()), '@autogen.com') where isnull([EmailAddress], '') = ''");
            Sql("update [dbo].[Users] set [Name] = 'autogenField' where isnull([Name], '') = ''");
            Sql("update [dbo].[Users] set [Surname] = 'autogenField' where isnull([Surname], '') = ''");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201708290656291_Delete_AutogenEntries"; }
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
