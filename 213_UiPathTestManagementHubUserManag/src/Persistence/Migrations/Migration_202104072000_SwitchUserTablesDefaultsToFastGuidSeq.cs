/*
 * Hands the tmusr schema and a table-to-constraint map to the shared FastGuidSeq base migration.
 * The names must match existing defaults: DF_UserAuth_id on Users and DF_UserSessions_Id on
 * UserSessions. UserData is not listed.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202104072000, TransactionBehavior.Default)]
    public class Migration_202104072000_SwitchUserTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
    {
        protected override string SchemaName => "tmusr";

        protected override Dictionary<string, string> Tables => new Dictionary<string, string>
        {
            { "Users", "DF_UserAuth_id" },
            { "UserSessions", "DF_UserSessions_Id" }
        };
    }
}
