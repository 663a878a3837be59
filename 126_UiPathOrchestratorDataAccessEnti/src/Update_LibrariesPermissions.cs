/*
 * Sends one SQL command per map entry, built by SqlCommandsHelpers. Up passes each library
 * permission name with its package counterpart to the clone query. Down passes only the library
 * name to the delete query.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations;

using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Update_LibrariesPermissions : DbMigration
    {
        /// <summary>
        /// Keys are the library permission names and values the package names paired with them;
        /// Down reads only the keys.
        /// </summary>
        private readonly Dictionary<string, string> _permissionsMap = new Dictionary<string, string>
        {
            { "Libraries", "Packages" },
            { "Libraries.View", "Packages.View" },
            { "Libraries.Edit", "Packages.Edit" },
            { "Libraries.Create", "Packages.Create" },
            { "Libraries.Delete", "Packages.Delete" }
        };

        public override void Up()
        {
            foreach (var keyPair in _permissionsMap)
            {
                // Each pair becomes its own Sql operation in the migration.
                Sql(SqlCommandsHelpers.GetClonePermissionsQuery(keyPair.Key, keyPair.Value));
            }
        }

        public override void Down()
        {
            foreach (var keyPair in _permissionsMap)
            {
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(keyPair.Key));
            }
        }
    }
}
