/*
 * Supplies the tmusr schema and a per-table settings map to the shared FastGuid base migration,
 * which does the work.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202101281250, TransactionBehavior.Default)]
    public class Migration_202101281250_FastGuidForUsers : FastGuidMigrationBase
    {
        protected override string SchemaName => "tmusr";

        /// <summary>
        /// Each entry maps a table to its default constraint name and a flag. Users keeps the
        /// DF_UserAuth_id name from before the table rename, and only UserData sets the flag.
        /// </summary>
        protected override Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)> Tables => new Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)>
        {
            { "Users", ("DF_UserAuth_id", false) },
            { "UserData", ("DF_UserManagement_id", true) }
        };
    }
}
