/*
 * Declares the tables for the shared base migration: target tmusr.UserData joined on Id to source
 * tmusr.Users on Id. All behaviour comes from the base class; this class only supplies the six
 * names.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202012071230, TransactionBehavior.Default)]
    public class Migration_202012071230_AddTenantIdFromUserToUserData : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "UserData";
        protected override string SchemaName => "tmusr";
        protected override string JoinColumnName => "Id";
        protected override string SourceSchemaName => "tmusr";
        protected override string SourceTableName => "Users";
        protected override string SourceJoinColumnName => "Id";
    }
}
