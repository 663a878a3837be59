/*
 * Replaces the boolean IsLegacy column with an integer StorageClientProviderType: Up adds the new
 * column, derives it from IsLegacy, makes it required and drops IsLegacy; Down does the reverse.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202101301445)]
    public class Migration_202101301445_AddStorageClientProvider : Migration
    {
        public override void Up()
        {
            // Added nullable first so the column can be created on a populated table before the
            // update below sets each row.
            Create
                .Column("StorageClientProviderType")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsInt32()
                .Nullable()
                .WithDefaultValue(StorageClientProviderType.Default);

            // Enum casts are evaluated in C# when the string is built, so the SQL carries the
            // enum's current numbers. IsLegacy 1 gives StorageV1; 0 or NULL falls to ELSE and
            // gives StorageV2.
            var rawSql = $@"
                UPDATE
                  [tmatt].[Attachments]
                SET
                  [StorageClientProviderType] = CASE
                    WHEN [IsLegacy] = 1 THEN {(int) StorageClientProviderType.StorageV1} ELSE {(int) StorageClientProviderType.StorageV2}
                  END;
            ";

            Execute.Sql(rawSql);

            Alter
                .Column("StorageClientProviderType")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsInt32()
                .NotNullable();

            // IsLegacy is dropped last because the update above still reads it.
            Delete
                .Column("IsLegacy")
                .FromTable("Attachments")
                .InSchema("tmatt");
        }

        public override void Down()
        {
            // The default 1 lets the NOT NULL column be added to existing rows; the update then
            // sets the real values.
            Alter
                .Table("Attachments")
                .InSchema("tmatt")
                .AddColumn("IsLegacy")
                .AsBoolean()
                .NotNullable()
                .WithDefaultValue(1);

            // Only StorageV1 maps back to 1; StorageV2 or any other value becomes 0.
            var rawSql = $@"
                UPDATE
                  [tmatt].[Attachments]
                SET
                  [IsLegacy] = CASE
                    WHEN [StorageClientProviderType] = {(int) StorageClientProviderType.StorageV1} THEN 1 ELSE 0
                  END;
            ";

            Execute.Sql(rawSql);

            Delete
                .Column("StorageClientProviderType")
                .FromTable("Attachments")
                .InSchema("tmatt");
        }
    }
}
