/*
 * Creates the tmsap schema and its Connections table, which stores each SAP connection's system
 * details, credentials, polling settings, project and tenant ids and an uploaded file reference.
 * Up builds the schema, the table, the Id helper and a unique Token constraint in that order. Down
 * undoes them in reverse, so each object is dropped before the thing it depends on.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Sap.Connector.Persistence.Migrations;

[Tags("Development", "Staging", "Production")]
[Tags("V1")]
[ExcludeFromCodeCoverage]
[Migration(202212281154)]
public class Migration_202212281154_SapInitial : Migration
{
    public override void Up()
    {
        Create.Schema("tmsap");

        Create
                    .Table("Connections")
                    .InSchema("tmsap")
                    .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
                    .WithColumn("DataSource").AsString().NotNullable()
                    .WithColumn("IPAddress").AsString().Nullable()
                    .WithColumn("SystemName").AsString().Nullable()
                    .WithColumn("SystemNumber").AsString().Nullable()
                    .WithColumn("Client").AsString().Nullable()
                    .WithColumn("UserName").AsString().Nullable()
                    .WithColumn("Password").AsString().Nullable()
                    .WithColumn("PollingInterval").AsInt32().Nullable()
                    .WithColumn("TimeUnit").AsString().Nullable()
                    .WithColumn("LastRequirementsPolling").AsDateTime2().Nullable()
                    .WithColumn("TmProjectId").AsGuid().NotNullable()
                    .WithColumn("TenantId").AsGuid().NotNullable()
                    .WithColumn("FileName").AsString().Nullable()
                    .WithColumn("AttachmentId").AsGuid().Nullable()
                    .WithColumn("Token").AsString().NotNullable().WithDefaultValue(SystemMethods.NewGuid);

        // Runs only after the table exists, since it targets the Id column; Down removes it first
        // for the same reason.
        this.AddFastGuidForColumn("tmsap", "Connections", "Id");

        // Token defaults to a new GUID for each row, and this constraint rejects duplicates, so no
        // two connections share a token.
        Create.UniqueConstraint("UC_Token").OnTable("Connections").WithSchema("tmsap")
                .Column("Token");
    }

    public override void Down()
    {
        this.RemoveFastGuidForColumn("tmsap", "Connections", "Id");
        Delete.UniqueConstraint("UC_Token").FromTable("Connections").InSchema("tmsap");
        Delete.Table("Connections").InSchema("tmsap");
        // Dropped last, because a schema must be empty before it can be deleted.
        Delete.Schema("tmsap");
    }
}
