/*
 * Seeds one RobotCredential asset row for tenant 1, stamped with the current clock time. Rollback
 * deletes that asset and every setting named in SettingsCollections.ApplicationSettings.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using Abp.Timing;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    
    public sealed partial class Seed_Settings : DbMigration
    {
        #region Fields

        /// <summary>
        /// The {0} placeholder is the creation time and already sits inside single quotes, so the
        /// value passed in must be SQL-formatted text.
        /// </summary>
        private const string InsertRobotCredentialsAsset =
            @"INSERT INTO[dbo].[Assets] ([Name], [TenantId], [ValueScope], [ValueType], [CanBeDeleted], [CreationTime], [IsDeleted]) 
                                                                VALUES('RobotCredential', 1, 1, 6, 0, '{0}', 0)";

        private const string DeleteSettingFormat = "DELETE [dbo].[Settings] WHERE [Name] = '{0}'";

        private const string DeleteAsset = "DELETE [dbo].[Assets] WHERE [Name] = 'RobotCredential'";

        private readonly IReadOnlyCollection<string> _applicationSettings = SettingsCollections.ApplicationSettings;

        #endregion
        
        public override void Up()
        {
            var now = Clock.Now.ToSqlString();
            Sql(string.Format(InsertRobotCredentialsAsset, now));
        }
        
        public override void Down()
        {
            // Each setting name gets one DELETE, formatted straight into the statement, and an
            // empty collection issues none. The asset is deleted last.
            foreach (var app in _applicationSettings)
            {
                Sql(string.Format(DeleteSettingFormat, app));
            }

            Sql(DeleteAsset);

        }
    }
}
