/*
 * Adds a required TenantId column to a subclass's table by copying each row's tenant from its
 * matching row in a source table. Up adds the column as nullable, deletes rows with no match,
 * fills the rest from the source, then makes the column not null. Down drops the column.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Common.Database;

public abstract class AddTenantIdFromSourceMigrationBase : Migration
{
    protected abstract string TableName { get; }
    protected abstract string SchemaName { get; }
    protected abstract string JoinColumnName { get; }
    protected abstract string SourceSchemaName { get; }
    protected abstract string SourceTableName { get; }
    protected abstract string SourceJoinColumnName { get; }

    public override void Up()
    {
        Create.Column("TenantId")
            .OnTable(TableName)
            .InSchema(SchemaName)
            .AsGuid()
            .Nullable();

        // Unmatched rows are deleted first, so no row still has a null TenantId when the column is
        // made NOT NULL below.
        Execute.Sql($@"
                DELETE t
                FROM [{SchemaName}].[{TableName}] t
                LEFT JOIN [{SourceSchemaName}].[{SourceTableName}] s ON t.[{JoinColumnName}] = s.[{SourceJoinColumnName}]
                WHERE s.[{SourceJoinColumnName}] IS NULL

                UPDATE t
                SET [TenantId] = s.[TenantId]
                FROM [{SchemaName}].[{TableName}] t
                JOIN [{SourceSchemaName}].[{SourceTableName}] s ON t.[{JoinColumnName}] = s.[{SourceJoinColumnName}]");

        Alter.Column("TenantId")
            .OnTable(TableName)
            .InSchema(SchemaName)
            .AsGuid()
            .NotNullable();
    }

    public override void Down()
    {
        Delete.Column("TenantId")
            .FromTable(TableName)
            .InSchema(SchemaName);
    }
}
