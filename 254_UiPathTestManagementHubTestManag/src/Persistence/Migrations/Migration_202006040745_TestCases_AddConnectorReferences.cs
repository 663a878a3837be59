/*
 * Adds two nullable columns to Testcases in dbo.tstmng, an unbounded ForeignRef string and a
 * ConnectorTestCaseId GUID, so existing rows need no values. Down drops both, which allows
 * rollback.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Migration(202006040745)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202006040745_TestCases_AddConnectorReferences : Migration
{
    private const string TstMngSchema = "dbo.tstmng";
    private const string TABLE_TESTCASES = "Testcases";

    public override void Up()
    {
        Alter.Table(TABLE_TESTCASES).InSchema(TstMngSchema)
            .AddColumn("ForeignRef").AsString(int.MaxValue).Nullable()
            .AddColumn("ConnectorTestCaseId").AsGuid().Nullable();
    }

    public override void Down()
    {
        Delete.Column("ForeignRef").FromTable(TABLE_TESTCASES).InSchema(TstMngSchema);
        Delete.Column("ConnectorTestCaseId").FromTable(TABLE_TESTCASES).InSchema(TstMngSchema);
    }
}
