/*
 * Names the schema, table and column identifiers that the heatmap migrations use. The table and
 * column names equal the Table and Column attributes on HeatmapEntity, so both have to be renamed
 * together.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Heatmap.Persistence.Migrations;

public static class MigrationConfig
{
    public const string SCHEMA = "tmsap";
    public const string TableHeatmap = "Heatmap";
    public const string ColumnId = "Id";
    public const string ColumnProjectId = "ProjectId";
    public const string ColumnTenantId = "TenantId";
    public const string ColumnDataSource = "DataSource";
    public const string ColumnAttachmentId = "AttachmentId";
    public const string ColumnRangeType = "RangeType";
    public const string ColumnConnectionId = "ConnectionId";
    public const string ColumnCreated = "Created";
    public const string ColumnCreatedBy = "CreatedBy";
    public const string ColumnUpdated = "Updated";
    public const string ColumnUpdatedBy = "UpdatedBy";
    public const string ColumnStartPeriod = "StartPeriod";
    public const string ColumnEndPeriod = "EndPeriod";
}
