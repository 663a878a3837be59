/*
 * Points the shared sequential fast-GUID migration base at SearchIndex in tmsrch, with
 * DF_SearchIndex_id as the default constraint it works on.
 */
using System.Collections.Generic;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;
using static UiPath.TestManagementHub.Common.Database.CustomTokenGenerator;

namespace UiPath.TestManagementHub.Search.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(StageTag.Development, StageTag.Staging, StageTag.Production)]
    [Migration(202104071800)]
    public class Migration_202104071800_SwitchSearchTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
    {
        protected override string SchemaName => "tmsrch";
        
        /// <summary>
        /// A new dictionary is built on each read; keys are table names and values their default
        /// constraint names.
        /// </summary>
        protected override Dictionary<string, string> Tables => new Dictionary<string, string>
        {
            { "SearchIndex", "DF_SearchIndex_id" },
        };
    }
}
