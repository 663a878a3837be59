/*
 * Second step of the TestCaseExecutions Status conversion: Up copies each text status into the
 * integer Status_New, and Down writes the text back from the integer. Both directions take their
 * numbers from the current values of the shared TestExecutionStatus enum.
 */
using FluentMigrator;
using E_TestCaseExecutionStatus = UiPath.TestManagementHub.Orchestrator.Abstractions.Enums.TestExecutionStatus;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011121131, TransactionBehavior.None)]
public class
    Migration_202011121131_TestCaseExecutions_Status_MigrateEnumToInteger_Step2 : FluentMigrator.Migration
{
    public override void Up()
    {
        // LOWER makes the match case-insensitive, so 'Passed' and 'PASSED' both store the Passed
        // value. Any other text leaves Status_New NULL, because the CASE has no ELSE.
        Execute.Sql($"""

                    UPDATE
                      [tmorch].[TestCaseExecutions]
                    SET
                      [Status_New] = CASE
                        WHEN LOWER([Status]) = 'pending' THEN {(int)E_TestCaseExecutionStatus.Pending}
                        WHEN LOWER([Status]) = 'running' THEN {(int)E_TestCaseExecutionStatus.Running}
                        WHEN LOWER([Status]) = 'cancelling' THEN {(int)E_TestCaseExecutionStatus.Cancelling}
                        WHEN LOWER([Status]) = 'passed' THEN {(int)E_TestCaseExecutionStatus.Passed}
                        WHEN LOWER([Status]) = 'failed' THEN {(int)E_TestCaseExecutionStatus.Failed}
                        WHEN LOWER([Status]) = 'cancelled' THEN {(int)E_TestCaseExecutionStatus.Cancelled}
                      END;
                """);

        // This runs after the backfill, so a row still NULL makes the alter fail.
        Alter.Column("Status_New")
            .OnTable("TestCaseExecutions")
            .InSchema("tmorch")
            .AsInt32()
            .NotNullable();
    }

    public override void Down()
    {
        // On rollback, Step4's Down has already renamed the integer column back to Status_New and
        // Step3's Down has recreated a nullable text Status, so both columns exist here.
        Execute.Sql($"""

                    UPDATE
                      [tmorch].[TestCaseExecutions]
                    SET
                      [Status] = CASE
                        WHEN [Status_New] = {(int)E_TestCaseExecutionStatus.Pending} THEN 'Pending'
                        WHEN [Status_New] = {(int)E_TestCaseExecutionStatus.Running} THEN 'Running'
                        WHEN [Status_New] = {(int)E_TestCaseExecutionStatus.Cancelling} THEN 'Cancelling'
                        WHEN [Status_New] = {(int)E_TestCaseExecutionStatus.Passed} THEN 'Passed'
                        WHEN [Status_New] = {(int)E_TestCaseExecutionStatus.Failed} THEN 'Failed'
                        WHEN [Status_New] = {(int)E_TestCaseExecutionStatus.Cancelled} THEN 'Cancelled'
                    END;
                """);

        // Restores capitalized names, then makes the column NOT NULL again.
        Alter.Column("Status")
            .OnTable("TestCaseExecutions")
            .InSchema("tmorch")
            .AsString(255).NotNullable();
    }
}
