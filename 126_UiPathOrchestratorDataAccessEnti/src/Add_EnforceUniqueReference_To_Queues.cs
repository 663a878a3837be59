namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System; 
    using System.CodeDom.Compiler; 
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources; 
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_EnforceUniqueReference_To_Queues : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_EnforceUniqueReference_To_Queues));
        
        public override void Up()
        {
            AddColumn("dbo.QueueDefinitions", "EnforceUniqueReference", c => c.Boolean(nullable: false));
            AlterColumn("dbo.QueueItems", "Reference", c => c.String(maxLength: 128));
            Sql(TSql.GetSqlFromResouce(@"AddEnforceUniqueReferenceToQueues", @"CreateView.sql"));
        }
        
        public override void Down()
        {
            Sql(TSql.GetSqlFromResouce(@"AddEnforceUniqueReferenceToQueues", @"DropView.sql"));
            DropIndex("dbo.QueueItems", "IX_OData_EndProcessing");
            DropIndex("dbo.QueueItems", "IX_OData_StartProcessing");
            DropIndex("dbo.QueueItems", "IX_OData_Unsorted");
            AlterColumn("dbo.QueueItems", "Reference", c => c.String(maxLength: 64));
            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_EndProcessing] ON [dbo].[QueueItems]
                (
	                [EndProcessing] ASC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Reference] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");
            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_StartProcessing] ON [dbo].[QueueItems]
                (
	                [StartProcessing] ASC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Reference] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");
            Sql(@"CREATE NONCLUSTERED INDEX [IX_OData_Unsorted] ON [dbo].[QueueItems]
                (
	                [Id] DESC,
	                [OrganizationUnitId] ASC,
	                [TenantId] ASC,
	                [QueueDefinitionId] ASC,
	                [Status] ASC,
	                [ReviewStatus] ASC,
	                [ProcessingExceptionType] ASC,
	                [Reference] ASC,
	                [Priority] ASC,
	                [RobotId] ASC,
	                [ProcessingExceptionId] ASC
                )");
            DropColumn("dbo.QueueDefinitions", "EnforceUniqueReference");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201709041410061_Add_EnforceUniqueReference_To_Queues"; }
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
