/*
 * Second step of the TestSetExecutions Status conversion: Up copies each text status into the
 * integer Status_New, and Down writes the text back from the integer. Both directions take their
 * numbers from the current values of the shared TestExecutionStatus enum.
 */
using FluentMigrator;
using E_TestSetExecutionStatus = UiPath.TestManagementHub.Orchestrator.Abstractions.Enums.TestExecutionStatus;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011121141, TransactionBehavior.None)]
public class
    Migration_202011121141_TestSetExecutions_Status_MigrateEnumToInteger_Step2 : FluentMigrator.Migration
{
    public override void Up()
    {
        // LOWER makes the match case-insensitive, so 'Failed' and 'FAILED' both store the Failed
        // value. Any other text leaves Status_New NULL, because the CASE has no ELSE.
        Execute.Sql($"""

                     UPDATE
                       [tmorch].[TestSetExecutions]
                     SET
                       [Status_New] = CASE
                         WHEN LOWER([Status]) = 'pending' THEN {(int)E_TestSetExecutionStatus.Pending}
                         WHEN LOWER([Status]) = 'running' THEN {(int)E_TestSetExecutionStatus.Running}
                         WHEN LOWER([Status]) = 'cancelling' THEN {(int)E_TestSetExecutionStatus.Cancelling}
                         WHEN LOWER([Status]) = 'passed' THEN {(int)E_TestSetExecutionStatus.Passed}
                         WHEN LOWER([Status]) = 'failed' THEN {(int)E_TestSetExecutionStatus.Failed}
                         WHEN LOWER([Status]) = 'cancelled' THEN {(int)E_TestSetExecutionStatus.Cancelled}
                       END;
                 """);

        // This runs after the backfill, so a row still NULL makes the alter fail.
        Alter.Column("Status_New")
            .OnTable("TestSetExecutions")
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
                       [tmorch].[TestSetExecutions]
                     SET
                       [Status] = CASE
                         WHEN [Status_New] = {(int)E_TestSetExecutionStatus.Pending} THEN 'Pending'
                         WHEN [Status_New] = {(int)E_TestSetExecutionStatus.Running} THEN 'Running'
                         WHEN [Status_New] = {(int)E_TestSetExecutionStatus.Cancelling} THEN 'Cancelling'
                         WHEN [Status_New] = {(int)E_TestSetExecutionStatus.Passed} THEN 'Passed'
                         WHEN [Status_New] = {(int)E_TestSetExecutionStatus.Failed} THEN 'Failed'
                         WHEN [Status_New] = {(int)E_TestSetExecutionStatus.Cancelled} THEN 'Cancelled'
                     END;
                 """);

        // Restores capitalized names, then makes the column NOT NULL again.
        Alter.Column("Status")
            .OnTable("TestSetExecutions")
            .InSchema("tmorch")
            .AsString(255).NotNullable();
    }
}
