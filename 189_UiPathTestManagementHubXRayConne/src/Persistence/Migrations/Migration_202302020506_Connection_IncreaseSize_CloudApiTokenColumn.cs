/*
 * Widens tmxray.Connections.CloudApiToken to a 2000-character string, still nullable, so longer
 * cloud API tokens fit.
 */
using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202302020506)]
    [ExcludeFromCodeCoverage]
    public class Migration_202302020506_Connection_IncreaseSize_CloudApiTokenColumn : Migration
    {
        public override void Up()
        {
            Alter.Table("Connections")
                .InSchema("tmxray")
                .AlterColumn("CloudApiToken").AsString(2000).Nullable();
        }

        public override void Down()
        {
            // Down reverts to AsString's default length, so stored tokens longer than that no
            // longer fit.
            Alter.Table("Connections")
                .InSchema("tmxray")
                .AlterColumn("CloudApiToken").AsString().Nullable();
        }
    }
}
