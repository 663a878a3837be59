/*
 * Creates the tmqtest.Requirements table, which ties a qTest requirement id under a connection and
 * tenant to an optional requirement and project id, plus the requirement's URL. Up builds the
 * table, passes its Id column to MigrationHelper.AddFastGuidForColumn, then adds a unique index,
 * and Down undoes these steps in reverse order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202204251636)]
[ExcludeFromCodeCoverage]
public class Migration_202204251636_QtestRequirements : Migration
{
    /// <summary>
    /// Shared by Up and Down so that rollback drops the same index that Up created.
    /// </summary>
    private const string UniqueIndexRequirements = "UX_RequirementConnectionProjectQtestId";

    public override void Up()
    {
        Create.Table("Requirements").InSchema("tmqtest")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("QtestId").AsInt32().NotNullable()
            .WithColumn("TmRequirementId").AsGuid().Nullable()
            .WithColumn("TmProjectId").AsGuid().Nullable()
            .WithColumn("TenantId").AsGuid().NotNullable()
            .WithColumn("QtestRequirementUrl").AsString().NotNullable();

        MigrationHelper.AddFastGuidForColumn(this, "tmqtest",
            "Requirements", "Id");

        // Chaining OnColumn(...).Unique() builds one composite unique index, so only the triple
        // ConnectionId, TmProjectId, QtestId must be distinct, not each column on its own.
        Create.Index(UniqueIndexRequirements).OnTable("Requirements")
            .InSchema("tmqtest")
            .OnColumn("ConnectionId").Unique()
            .OnColumn("TmProjectId").Unique()
            .OnColumn("QtestId").Unique();
    }

    public override void Down()
    {
        // The index goes first and the table last, mirroring Up, so nothing still refers to the
        // table when it is deleted.
        Delete.Index(UniqueIndexRequirements).OnTable("Requirements")
            .InSchema("tmqtest");
            
        MigrationHelper.RemoveFastGuidForColumn(this, "tmqtest",
            "Requirements", "Id");

        Delete.Table("Requirements").InSchema("tmqtest");
    }
}
