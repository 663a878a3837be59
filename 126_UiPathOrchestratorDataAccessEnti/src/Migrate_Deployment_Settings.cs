/*
 * Converts each tenant's deployment settings from three old rows (DeploymentUrl,
 * DeploymentBasicAuthentication, SecureDeployment) into two new rows (InternalDeployment and
 * Deployment.Processes.AuthenticationType), and back again. Each direction is a raw SQL batch
 * stored in a static string. The batches collect one row per tenant in a temp table, using PIVOT
 * and then GROUP BY. Authentication type values are the names of FeedAuthenticationType members,
 * which are put into the SQL text when the class is initialised.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    using UiPath.Orchestrator.Packages;

    public partial class Migrate_Deployment_Settings : DbMigration
    {
        /// <summary>
        /// Only inserts new rows. The old settings rows are left in place, which is what lets Down
        /// rebuild them.
        /// </summary>
        public override void Up()
        {
            Sql(MigrateSettingsSql);
        }

        /// <summary>
        /// Writes values derived from the new settings back into the old rows, then deletes the new
        /// rows.
        /// </summary>
        public override void Down()
        {
            // Must run before DeleteNewSettings because it reads InternalDeployment and the
            // authentication type from the rows that the delete removes.
            Sql(MigrateToOldSettingsSql);
            Sql(DeleteNewSettings);
        }

        /// <summary>
        /// Returns early if any AuthenticationType row already exists, so running it again adds no
        /// duplicates. PIVOT still yields one row per source row, because the other Settings
        /// columns stay in its grouping, so the MAX with GROUP BY TenantId merges these into one
        /// row per tenant. Basic authentication takes precedence: BasicAuthentication 'true' with
        /// SecureDeployment 'true' gives InternalDeployment 'false' and type Basic. With both
        /// 'false' and an empty or null URL, the result is InternalDeployment 'true' and type None.
        /// Any tenant that appears in Settings gets both rows, even if it has none of the old
        /// names.
        /// </summary>
        private static readonly string MigrateSettingsSql = @"
                    IF EXISTS (SELECT *
		                    FROM [dbo].[Settings]
		                    WHERE [Name] = 'Deployment.Processes.AuthenticationType')
	                    RETURN;

                    CREATE TABLE #tempSettingsMigrations (
	                    TenantId INT
	                    ,DeploymentUrl NVARCHAR(4000)
	                    ,BasicAuthentication NVARCHAR(4000)
	                    ,SecureDeployment NVARCHAR(4000)
	                    );

                    WITH pivoted
                    AS (
	                    SELECT TenantId
		                    ,DeploymentUrl
		                    ,DeploymentBasicAuthentication
		                    ,SecureDeployment
	                    FROM [dbo].[Settings]
	                    PIVOT(MAX([Value]) FOR [Name] IN (
				                    DeploymentUrl
				                    ,DeploymentBasicAuthentication
				                    ,SecureDeployment
				                    )) a
	                    )
                    INSERT INTO #tempSettingsMigrations
                    SELECT *
                    FROM (
	                    SELECT TenantId
		                    ,MAX(DeploymentUrl) AS DeploymentUrl
		                    ,MAX(DeploymentBasicAuthentication) AS BasicAuthentication
		                    ,MAX(SecureDeployment) AS SecureDeployment
	                    FROM pivoted
	                    GROUP BY TenantId
	                    ) p

                    DECLARE @currentDate DATETIME = GETUTCDATE()

                    INSERT INTO [dbo].[Settings] (
	                    [TenantId]
	                    ,[UserId]
	                    ,[Name]
	                    ,[Value]
	                    ,[LastModificationTime]
	                    ,[LastModifierUserId]
	                    ,[CreationTime]
	                    ,[CreatorUserId]
	                    )
                    SELECT TenantId
	                    ,NULL
	                    ,'InternalDeployment'
	                    ,CASE 
		                    WHEN BasicAuthentication = 'true' THEN 'false'
		                    WHEN SecureDeployment = 'true' THEN 'true'
		                    WHEN (ISNULL(DeploymentUrl, '') = '') THEN 'true'
		                    ELSE 'false'
		                 END
	                    ,NULL
	                    ,NULL
	                    ,@currentDate
	                    ,NULL
                    FROM #tempSettingsMigrations

                    UNION ALL

                    SELECT TenantId
	                    ,NULL
	                    ,'Deployment.Processes.AuthenticationType'
	                    ,CASE 
		                    WHEN BasicAuthentication = 'true' THEN '" + FeedAuthenticationType.Basic.ToString() + @"'
		                    WHEN SecureDeployment = 'true' THEN '" + FeedAuthenticationType.SecureDeployment.ToString() + @"'
		                    ELSE '" + FeedAuthenticationType.None.ToString() + @"'
		                 END
	                    ,NULL
	                    ,NULL
	                    ,@currentDate
	                    ,NULL
                    FROM #tempSettingsMigrations

                    DROP TABLE #tempSettingsMigrations
";

        /// <summary>
        /// Only UPDATEs old rows that already exist; it inserts none that are missing.
        /// DeploymentUrl is blanked when InternalDeployment is 'true' and otherwise kept.
        /// DeploymentBasicAuthentication becomes 'true' only for the Basic type name.
        /// SecureDeployment becomes 'true' only when AuthType equals the literal
        /// 'SecureDeployment'. The doubled quotes become double-quoted SQL identifiers, so the
        /// dotted setting name works as a pivot column.
        /// </summary>
        private static readonly string MigrateToOldSettingsSql = @"
                CREATE TABLE #tempSettingsMigrations (
                  [TenantId] INT,
                  [DeploymentUrl] NVARCHAR(4000),
                  [AuthType] NVARCHAR(4000),
                  [InternalDeployment] NVARCHAR(4000)
                );

                WITH pivoted
                AS (SELECT
                  *
                FROM [dbo].[Settings]
                PIVOT (MAX([Value]) FOR [Name] IN (
                DeploymentUrl
                , ""Deployment.Processes.AuthenticationType""
                , InternalDeployment
                )) a)

                INSERT INTO #tempSettingsMigrations
                  SELECT
                    [TenantId],
                    [DeploymentUrl],
                    [AuthType],
                    [InternalDeployment]
                  FROM (SELECT
                    TenantId,
                    MAX(DeploymentUrl) AS DeploymentUrl,
                    MAX(""Deployment.Processes.AuthenticationType"") AS AuthType,
                    MAX(InternalDeployment) AS InternalDeployment
                  FROM pivoted
                  GROUP BY [TenantId]) p


                UPDATE s
                SET [Value] =
                             CASE
                               WHEN t.[InternalDeployment] = 'true' THEN ''
                               ELSE s.[Value]
                             END
                FROM dbo.[Settings] s
                JOIN #tempSettingsMigrations t
                  ON s.[TenantId] = t.[TenantId]
                WHERE s.[Name] = 'DeploymentUrl'

                UPDATE s
                SET [Value] =
                             CASE
                               WHEN t.[AuthType] = '" + FeedAuthenticationType.Basic.ToString() + @"' THEN 'true'
                               ELSE 'false'
                             END
                FROM dbo.[Settings] s
                JOIN #tempSettingsMigrations t
                  ON s.[TenantId] = t.[TenantId]
                WHERE s.[Name] = 'DeploymentBasicAuthentication'

                UPDATE s
                SET [Value] =
                             CASE
                               WHEN t.[AuthType] = 'SecureDeployment' THEN 'true'
                               ELSE 'false'
                             END
                FROM dbo.[Settings] s
                JOIN #tempSettingsMigrations t
                  ON s.[TenantId] = t.[TenantId]
                WHERE s.[Name] = 'SecureDeployment'

                DROP TABLE #tempSettingsMigrations
";

        /// <summary>
        /// Removes both new setting names for all tenants and users, including rows not created by
        /// Up.
        /// </summary>
        private static readonly string DeleteNewSettings = @"
            DELETE FROM [dbo].[Settings]
            WHERE [Name] IN ('InternalDeployment','Deployment.Processes.AuthenticationType')
";
    }
}
