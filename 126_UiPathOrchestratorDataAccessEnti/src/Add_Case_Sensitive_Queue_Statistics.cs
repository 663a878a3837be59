namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler; 
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources; 
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_Case_Sensitive_Queue_Statistics : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Case_Sensitive_Queue_Statistics));
        
        public override void Up()
        {
            Sql(TSql.GetSqlFromResouce(
                    @"AddCaseSensitiveQueueStatistics", 
                    @"Alter_CS_ufnTruncDate_Function.sql"));
        }
        
        public override void Down()
        {
            Sql(TSql.GetSqlFromResouce(
                    @"AddCaseSensitiveQueueStatistics", 
                    @"Alter_CI_ufnTruncDate_Function.sql"));
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201708220810583_Add_Case_Sensitive_Queue_Statistics"; }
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
