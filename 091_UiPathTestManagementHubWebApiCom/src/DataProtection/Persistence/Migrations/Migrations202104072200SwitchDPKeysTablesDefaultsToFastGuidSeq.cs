/*
 * Supplies FastGuidSeqMigrationBase with the tmdp schema and maps each table to its id default
 * constraint. The base class does the actual migration work.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence.Migrations;

[Tags("V1")]
[Migration(202104072200, TransactionBehavior.Default)]
[Tags("Development", "Staging", "Production")]
public class Migrations202104072200SwitchDPKeysTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
{
    protected override string SchemaName => "tmdp";

    /// <summary>
    /// Each key must be a table name in SchemaName, and each value must be the default constraint
    /// name created by the earlier migration.
    /// </summary>
    protected override Dictionary<string, string> Tables => new()
    {
        {"DataProtectionKeys", "DF_DataProtectionKeys_Id"},
    };
}
