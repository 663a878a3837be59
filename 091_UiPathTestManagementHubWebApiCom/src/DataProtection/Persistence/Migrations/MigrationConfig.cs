/*
 * Names the table, schema and unique constraint used by the data-protection key migrations.
 */
namespace UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence.Migrations;

public static class MigrationConfig
{
    public const string TableNameDataProtectionKeys =  "DataProtectionKeys";
    public const string Schema = "tmdp";
    public const string UniqueConstraintFriendlyName = "UC_FriendlyName"; 
}
