/*
 * Adds a nullable unbounded Logs text column to tmcore.Defects, with an empty-string default for
 * rows inserted without a value; Down drops the column and its contents.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Create Logs column in Defect table
    /// </summary>

    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202210190506, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202210190506_Add_Logs_Column_In_Defect_Table : Migration
    {
        private const string Logs = "Logs";

        public override void Up()
        {
            // int.MaxValue asks FluentMigrator for the largest string size the database offers
            // instead of a fixed length.
            Create.Column(Logs)
                .OnTable("Defects")
                .InSchema("tmcore")
                .AsString(int.MaxValue)
                .Nullable()
                .WithDefaultValue(string.Empty);
        }

        public override void Down()
        {
            // Down deletes every stored log along with the column.
            Delete.Column(Logs)
                .FromTable("Defects")
                .InSchema("tmcore");
        }
    }
}
