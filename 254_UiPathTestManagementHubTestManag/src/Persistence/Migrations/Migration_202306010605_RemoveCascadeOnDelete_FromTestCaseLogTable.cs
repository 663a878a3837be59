/*
 * Swaps the foreign key from tmcore.TestCaseLogs.TestExecutionId to TestExecutions.Id between two
 * names, dropping one and creating the other through MigrationHelper.CreateFk. Up drops the old
 * name and creates the new one with a null cascade flag. Down drops the new name and recreates the
 * old one with cascade set to true.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202306010605)]
    [ExcludeFromCodeCoverage]
    public class Migration_202306010605_RemoveCascadeOnDelete_FromTestCaseLogTable : Migration
    {
        private readonly string _fkOldName = "FK_TestCaseLogs_TestExecutions_TestExecutionId";
        private readonly string _fkNewName = "FK_TestCaseLogs_TestExecutionId_TestExecutions_Id";

        public override void Up()
            => AlterCascadeDelete(
                _fkOldName, 
                _fkNewName);

        public override void Down()
            => AlterCascadeDelete(
                _fkNewName, 
                _fkOldName, true);

        /// <summary>
        /// currentName must be the key present on TestCaseLogs when the step runs, and newName is
        /// the name CreateFk receives, which is why Up and Down swap the two arguments.
        /// </summary>
        private void AlterCascadeDelete(string currentName, string newName, bool isAddingBack = false)
        {
            Delete.ForeignKey(currentName).OnTable("TestCaseLogs").InSchema("tmcore");

            Migration_202306010605_RemoveCascadeOnDelete_FromTestCaseLogTable sut = this;
            string schemaName = "tmcore";
            string foreignKeyName = newName;
            string primaryTable = "TestCaseLogs";
            string primaryColumn = "TestExecutionId";
            string referencedTable = "TestExecutions";
            string referencedColumn = "Id";
            bool? isCascadeDelete = isAddingBack ? true : null;
            bool isAddingConstraint = isAddingBack;
            MigrationHelper.CreateFk(sut, schemaName, foreignKeyName, primaryTable, primaryColumn, referencedTable, referencedColumn, isCascadeDelete, isAddingConstraint);
        }
    }
}
