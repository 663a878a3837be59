/*
 * Adds a nonclustered ascending index on tmrep.ExecutionResults over TenantId and then ProjectId.
 * Down drops the same index, and the shared constants keep both directions naming the same object.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
	[Tags("V1")]
	[Tags("Development", "Staging", "Production")]
	[Migration(202209251015)]
    [ExcludeFromCodeCoverage]
    public class Migration_202209251015_AddNonClusteredIndexToExecutionResultsTable : Migration
	{
		private const string TableName = "ExecutionResults";
		private const string SchemaName = "tmrep";
		private const string IndexName = "IX_ExecutionResults_TenantId_ProjectId";

		public override void Up()
        {
			// With TenantId leading, queries that filter by tenant alone can also use this index.
			Create.Index(IndexName).OnTable(TableName).InSchema(SchemaName)
				.OnColumn("TenantId").Ascending()
				.OnColumn("ProjectId").Ascending();
		}

		public override void Down()
		{
			Delete.Index(IndexName).OnTable(TableName).InSchema(SchemaName);
		}
	}
}
