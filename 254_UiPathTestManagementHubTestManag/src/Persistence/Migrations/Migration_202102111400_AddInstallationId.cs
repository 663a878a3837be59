/*
 * Stores a newly generated installation id as single-line JSON in tmcore.Settings under the
 * InstallationData key; Down deletes that row.
 */
using FluentMigrator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202102111400)]
public class Migration_202102111400_AddInstallationId: Migration
{
    public override void Up()
    {
        // A new Guid is generated on each Up, so running Up again after Down stores a different
        // id.
        var installationData = new InstallationDataSettings()
        {
            Id = Guid.NewGuid()
        };

        var installationDataJsonString = JToken.FromObject(installationData).ToString(Formatting.None);

        // A serialized Guid contains no single quote, so embedding the JSON in the SQL literal
        // keeps the statement valid.
        Execute.Sql($@"INSERT INTO tmcore.Settings ([Key], [Value], [Created], [Updated]) VALUES ('InstallationData', '{installationDataJsonString}', GETUTCDATE(), GETUTCDATE());");
    }

    public override void Down()
    {
        Execute.Sql($@"DELETE FROM tmcore.Settings WHERE [Key] = 'InstallationData';");
    }
}
