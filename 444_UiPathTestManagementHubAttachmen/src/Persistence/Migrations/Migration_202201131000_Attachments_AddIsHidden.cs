/*
 * Adds a required boolean IsHidden column to tmatt.Attachments, and Down removes it.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202201131000)]
    [ExcludeFromCodeCoverage]
    public class Migration_202201131000_Attachments_AddIsHidden : Migration
    {
        /// <summary>
        /// Shared by Up and Down so both always name the same column.
        /// </summary>
        private const string ColumnName = "IsHidden";
        public override void Up()
        {
            // Default 0 fills existing rows, which the NOT NULL rule needs on a populated table.
            Create
                .Column(ColumnName)
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsBoolean()
                .NotNullable()
                .WithDefaultValue(0);
        }

        public override void Down()
        {
            Delete
                .Column(ColumnName)
                .FromTable("Attachments")
                .InSchema("tmatt");
        }
    }
}
