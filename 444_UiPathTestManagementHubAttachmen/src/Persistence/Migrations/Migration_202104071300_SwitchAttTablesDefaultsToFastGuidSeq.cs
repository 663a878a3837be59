/*
 * Gives FastGuidSeqMigrationBase the tmatt schema and a map from the Attachments table to its id
 * default constraint, DF_Attachments_id; the base class does the work with them.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202104071300)]
public class Migration_202104071300_SwitchAttTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
{
    protected override string SchemaName => "tmatt";

    protected override Dictionary<string, string> Tables =>
        new()
        {
            { "Attachments", "DF_Attachments_id" },
        };
}
