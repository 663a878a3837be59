/*
 * Adds a required ExecutionType integer to tmcore.TestExecutions defaulting to 0, then sets it to
 * 1 for every existing row whose Source is 2; Down drops only the column.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202109011450)]
    [ExcludeFromCodeCoverage]
    public class Migration_202109011450_TestExecutions_AddExecutionType : Migration
    {
        /// <summary>
        /// Shared by Up and Down so both act on the same column.
        /// </summary>
        private const string Column_Name = "ExecutionType";

        public override void Up()
        {
            Create
                .Column(Column_Name)
                .OnTable("TestExecutions")
                .InSchema("tmcore")
                .AsInt32()
                .NotNullable()
                .WithDefaultValue(0);

            // Runs after the column exists; rows with any other Source keep the default 0, for
            // example Source 1 gives ExecutionType 0.
            string sql = $@"UPDATE [tmcore].[TestExecutions] SET ExecutionType = 1 WHERE Source = 2";

            Execute.Sql(sql);
        }

        public override void Down()
        {
            Delete.Column(Column_Name).FromTable("TestExecutions").InSchema("tmcore");
        }
    }
}
