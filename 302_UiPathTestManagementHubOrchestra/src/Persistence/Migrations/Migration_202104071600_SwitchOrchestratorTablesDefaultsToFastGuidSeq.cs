/*
 * Feeds FastGuidSeqMigrationBase the tmorch schema and a map from five table names to default
 * constraint names, which that base class works from.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202104071600)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202104071600_SwitchOrchestratorTablesDefaultsToFastGuidSeq : FastGuidSeqMigrationBase
{
    protected override string SchemaName => "tmorch";

    /// <summary>
    /// The names for TestSetExecutions and TestCaseExecutions match the defaults added by the
    /// key-change migrations; a new dictionary is built on each read.
    /// </summary>
    protected override Dictionary<string, string> Tables => new()
    {
        {"LinkedTestSets", "DF_LinkedTestSets_Id"},
        {"TestExecutions", "DF_TestExecutions_Id"},
        {"TestSetExecutions", "DF_TestSetExecutions_Id"},
        {"TestCaseExecutions", "DF_TestCaseExecutions_Id"},
        {"Folders", "DF_Folders_Id"},
    };
}
