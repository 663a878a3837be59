/*
 * Inserts a LoggingIndex setting with the value "default" for each tenant that lacks one.
 */
using System.Data.Entity.Migrations;
using System.Globalization;
using Abp.Configuration;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    /// <inheritdoc />
    public partial class Add_Setting_LoggingIndex_Default : DbMigration
    {
        /// <inheritdoc />
        public override void Up()
        {
            // DISTINCT gives one candidate row per tenant, and the NULL filter skips host rows.
            // NOT EXISTS makes a rerun add nothing. For example, role TenantIds 1, 1, 2 and NULL,
            // with tenant 2 already having the setting, produce a single insert for tenant 1.
            Sql(@"INSERT INTO [dbo].[Settings] (TenantId, Name, Value, CreationTime)
                  SELECT TenantId AS TenantId, 'LoggingIndex', '" + "Default".ToLower(CultureInfo.CurrentCulture) + @"', GETUTCDATE()
                  FROM (SELECT DISTINCT TenantId FROM [dbo].[Roles]) T /* The tenants table is only present on the host db, but each tenant has at least one role */
                  WHERE T.TenantId IS NOT NULL /* Only add default setting value to tenants, not to host */
                        AND NOT EXISTS 
	                    (SELECT * FROM [dbo].[Settings] S 
                         WHERE T.TenantId = S.TenantId AND S.Name = 'LoggingIndex')");
        }

        /// <inheritdoc />
        public override void Down()
        {
        }
    }
}
