/*
 * Replaces the foreign key from TestSteps.TestCaseId to TestCases.Id with a key under a new name
 * and without cascade delete. Down undoes this in mirror order: it drops the new key and then
 * restores the old name with cascade delete.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202212151000)]
    public class Migration_202212151000_FixForeignKeyOnTestStepsTable : Migration
    {
        private readonly string _oldFKName = "FK_Teststeps_test_case_id_Testcases_id";
        private readonly string _newFKName = "FK_TestSteps_TestCaseId_TestCases_Id";

        public override void Up()
        {
            // The old key is dropped before the new one is created, because both cover the same
            // column pair.
            Delete
                .ForeignKey(_oldFKName)
                .OnTable("TestSteps")
                .InSchema("tmcore");

            // Passing cascadeDelete: false, unlike Down, changes what happens to a test case's
            // steps when that test case is deleted.
            MigrationHelper.CreateFk(this, "tmcore", _newFKName,
                "TestSteps", "TestCaseId",
                "TestCases", "Id",
                cascadeDelete: false);
        }
        public override void Down()
        {
            Delete.ForeignKey(_newFKName).OnTable("TestSteps").InSchema("tmcore");

            MigrationHelper.CreateFk(this, "tmcore", _oldFKName,
                "TestSteps", "TestCaseId",
                "TestCases", "Id",
                cascadeDelete: true);
        }
    }
}
