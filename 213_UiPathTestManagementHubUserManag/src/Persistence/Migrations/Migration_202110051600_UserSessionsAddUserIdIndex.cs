/*
 * Adds an index on tmusr.UserSessions keyed by UserId, with TenantId and Sid as included columns
 * through the SQL Server Include extension. Down drops the index by the same name.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using static FluentMigrator.SqlServer.SqlServerExtensions;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202110051600, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202110051600_UserSessionsAddUserIdIndex : Migration
    {
        /// <summary>
        /// nameof yields the text IX_UserSessions_UserId, so Up and Down share one index name.
        /// </summary>
        private readonly string IX_UserSessions_UserId = nameof(IX_UserSessions_UserId);
        private const string columnName_UserId = "UserId";
        private const string columnName_TenantId = "TenantId";
        private const string columnName_Sid = "Sid";

        public override void Up()
        {
            Create
                .Index(IX_UserSessions_UserId)
                .OnTable("UserSessions")
                .InSchema("tmusr")
                .OnColumn(columnName_UserId).Ascending()
                .Include(columnName_TenantId)
                .Include(columnName_Sid);
        }

        public override void Down()
        {
            Delete.Index(IX_UserSessions_UserId).OnTable("UserSessions").InSchema("tmusr");
        }
    }
}
