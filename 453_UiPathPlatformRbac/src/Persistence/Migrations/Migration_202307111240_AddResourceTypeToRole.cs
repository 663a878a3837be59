using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

namespace UiPath.Platform.Rbac.Persistence.Migrations;

/// <summary>
/// Migration to add resource type in the role table
/// </summary>
[ExcludeFromCodeCoverage]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202307111240, TransactionBehavior.Default)]
public class Migration_202307111240_AddResourceTypeToRole : Migration
{
    /// <summary>
    /// Up
    /// </summary>
    public override void Up()
    {
        // Nullable so existing rows stay valid; the resource-type update migration later fills
        // them in.
        Alter.Table(Tables.Roles)
            .InSchema(Schemas.Default)
            .AddColumn(Columns.ResourceType)
            .AsString()
            .Nullable();
    }

    /// <summary>
    /// Down
    /// </summary>
    public override void Down()
    {
        // Dropping the column loses any resource types stored after Up ran.
        Delete.Column(Columns.ResourceType).FromTable(Tables.Roles).InSchema(Schemas.Default);
    }
}
