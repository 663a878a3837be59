/*
 * Clones existing Settings and Robots permissions into new License permissions through
 * SqlCommandsHelpers. Up emits one clone query for each License permission and each name mapped to
 * it; Down emits one delete query for each License permission.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Resources;

    using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

    public sealed partial class Update_LicensingPermissions : DbMigration
    {
        /// <summary>
        /// Keys are License permission names, and each list holds the permissions paired with them.
        /// Up issues 1+2+1+1+2 = 7 clone queries in total.
        /// </summary>
        private readonly Dictionary<string, List<string>> _permissionsMap = new Dictionary<string, List<string>>
        {
            { "License", new List<string> { "Settings" } },
            { "License.View", new List<string> { "Settings.View", "Robots.View" } },
            { "License.Edit", new List<string> { "Settings.Edit" } },
            { "License.Create", new List<string> { "Settings.Create" } },
            { "License.Delete", new List<string> { "Settings.Delete", "Settings.Edit" } }
        };
        public override void Up()
        {
            foreach (var entry in _permissionsMap)
            {
                foreach (var target in entry.Value)
                {
                    Sql(SqlCommandsHelpers.GetClonePermissionsQuery(entry.Key, target));
                }
            }
        }

        public override void Down()
        {
            foreach (var entry in _permissionsMap)
            {
                // Down deletes by key only, so it runs five queries against Up's seven.
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(entry.Key));
            }
        }
    }
}
