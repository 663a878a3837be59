/*
 * Widens tmxray.Connections for more credential kinds. Up makes Password nullable and adds
 * nullable CloudApiToken, ClientId and ClientSecret plus a required Type column. Down drops the
 * four columns in reverse order, then makes Password required again.
 */
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202112031715)]
    [ExcludeFromCodeCoverage]
    public class Migration_202112031715_Connections_AddColumns : Migration
    {
        public override void Up()
        {
            // After this, rows may be stored without a Password, for example when they carry only
            // a token or client credentials.
            Alter.Table("Connections")
                .InSchema("tmxray")
                .AlterColumn("Password").AsString().Nullable();

            Create.Column("CloudApiToken")
               .OnTable("Connections")
               .InSchema("tmxray")
               .AsString()
               .Nullable();

            Create.Column("ClientId")
                .OnTable("Connections")
                .InSchema("tmxray")
                .AsString()
                .Nullable();

            Create.Column("ClientSecret")
               .OnTable("Connections")
               .InSchema("tmxray")
               .AsString()
               .Nullable();

            // The column is NOT NULL, so existing rows get ConnectorType.Xray's name as their
            // default. Values are enum names, matching the StringEnumConverter on the payloads.
            Create.Column("Type")
                .OnTable("Connections")
                .InSchema("tmxray")
                .AsString()
                .NotNullable()
                .WithDefaultValue(ConnectorType.Xray.ToString());
        }

        public override void Down()
        {
            Delete.Column("Type").FromTable("Connections").InSchema("tmxray");
            Delete.Column("ClientSecret").FromTable("Connections").InSchema("tmxray");
            Delete.Column("ClientId").FromTable("Connections").InSchema("tmxray");
            Delete.Column("CloudApiToken").FromTable("Connections").InSchema("tmxray");
            // Rows with no Password are deleted before the column goes back to NOT NULL, because
            // the alter would fail on them. Rolling back therefore loses connections stored
            // without a password.
            Delete.FromTable("Connections").InSchema("tmxray").IsNull("Password");
            Alter.Table("Connections")
                .InSchema("tmxray")
                .AlterColumn("Password").AsString().NotNullable();
        }
    }
}
