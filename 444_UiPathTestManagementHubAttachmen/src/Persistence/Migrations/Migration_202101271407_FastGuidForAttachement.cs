using FluentMigrator;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    /// <summary>
    /// The base class works on each table entry; the tuple gives the name of the id default
    /// constraint and false, so the FastGuid default is created.
    /// </summary>
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202101271407)]
    public class Migration_202101271407_FastGuidForAttachement : FastGuidMigrationBase
    {
        protected override string SchemaName => "tmatt";

        protected override Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)> Tables =>
            new()
            {
                { "Attachments", ("DF_Attachments_id", false) },
            };
    }
}
