using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Adds TenantId column to ConnectorDefect table.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300612)]
public class Migration_202011300612_AddTenantIdToFromDefectConnectorDefect : AddTenantIdFromSourceMigrationBase
{
    /// <inheritdoc />
    protected override string TableName => "ConnectorDefects";
    /// <inheritdoc />
    protected override string SchemaName => "tmcore";
    /// <inheritdoc />
    protected override string JoinColumnName => "DefectId";
    /// <inheritdoc />
    protected override string SourceSchemaName => "tmcore";
    /// <inheritdoc />
    protected override string SourceTableName => "Defects";
    /// <inheritdoc />
    protected override string SourceJoinColumnName => "Id";
}
