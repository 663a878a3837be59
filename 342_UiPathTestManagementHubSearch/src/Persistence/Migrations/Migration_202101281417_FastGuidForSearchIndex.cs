/*
 * Gives the shared fast-GUID migration base the tmsrch schema and one entry for SearchIndex,
 * naming its default constraint DF_SearchIndex_id.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;
using static UiPath.TestManagementHub.Common.Database.CustomTokenGenerator;

namespace UiPath.TestManagementHub.Search.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(StageTag.Development, StageTag.Staging, StageTag.Production)]
    [Migration(202101281417)]
    public class Migration_202101281417_FastGuidForSearchIndex: FastGuidMigrationBase
    {
        protected override string SchemaName => "tmsrch";

        /// <summary>
        /// Tuple elements bind by position, so the labels in the literal are ignored: the string is
        /// constraintName and false is doNotCreateDefaultConstraint.
        /// </summary>
        protected override Dictionary<string, (string constraintName, bool doNotCreateDefaultConstraint)> Tables => new Dictionary<string, (string, bool)>
        {
            { "SearchIndex", (DefaultConstraintName: "DF_SearchIndex_id", IsFingerprint: false) },
        };
    }
}
