/*
 * A FluentMigrator migration that creates the tmrep.InsightsRequests table keyed by a GUID Id,
 * followed by an index on ProjectId and ReportType. Down undoes the steps of Up in reverse order.
 * The Tags attributes let the migration runner select this migration by tag, and the version
 * number orders it among the other migrations.
 */
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations;

[Tags("V1")]
[Tags("Development",
    "Staging",
    "Production")]
[Migration(version: 202307181001, transactionBehavior: TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
public class Migration_202307181001_AddInsightsRequestsTable : Migration
{
    /// <summary>
    /// The index name is held in one constant shared by Up and Down, so Down drops the same index
    /// that Up created.
    /// </summary>
    private const string _indexName = "IX_InsightsRequests_ProjectId_ReportType";
    
    public override void Up()
    {
        Create.Table("InsightsRequests")
            .InSchema("tmrep")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("ReportType").AsInt16().NotNullable()
            .WithColumn("Status").AsInt16().NotNullable()
            .WithColumn("RequestOptions").AsString(5000).NotNullable()
            .WithColumn("FileName").AsString(256).Nullable()
            .WithColumn("AttachmentId").AsGuid().Nullable()
            .WithColumn("ExecutionStarted").AsDateTime2().Nullable()
            .WithColumn("ExecutionFinished").AsDateTime2().Nullable()
            .WithColumn("Created").AsDateTime().NotNullable()
            .WithColumn("CreatedBy").AsGuid().Nullable()
            .WithColumn("Updated").AsDateTime2().NotNullable()
            .WithColumn("UpdatedBy").AsGuid().Nullable()
            .WithColumn("ProjectId").AsGuid().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable();

        // This call runs after Create.Table because it targets the Id column of a table that must
        // already exist.
        MigrationHelper.AddFastGuidForColumn(this,
            "tmrep",
            "InsightsRequests",
            "Id");

        // The index is keyed by ProjectId and then ReportType, with Status and TenantId included.
        // Queries that filter on project and report type and read status or tenant can be answered
        // from the index alone.
        Create.Index(_indexName)
            .OnTable("InsightsRequests")
            .InSchema("tmrep")
            .OnColumn("ProjectId").Ascending()
            .OnColumn("ReportType").Ascending()
            .Include("Status", "TenantId");
    }

    public override void Down()
    {
        // The index goes first and the table last, because the index and the helper change both
        // depend on the table.
        Delete.Index(_indexName)
            .OnTable("InsightsRequests")
            .InSchema("tmrep");
        
        MigrationHelper.RemoveFastGuidForColumn(this,
            "tmrep",
            "InsightsRequests",
            "Id");
        
        Delete.Table("InsightsRequests")
            .InSchema("tmrep");
    }
}
