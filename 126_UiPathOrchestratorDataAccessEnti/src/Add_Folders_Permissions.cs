/*
 * Copies the Administrator role's grants from the Units permission names to matching SubFolders
 * names in Up, and deletes the SubFolders permissions in Down. The SQL text for each mapping comes
 * from SqlCommandsHelpers.
 */
using System.Collections.Generic;

using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_Folders_Permissions : DbMigration
    {
        /// <summary>
        /// Keys are the new SubFolders permission names; values are the Units names whose grants
        /// they copy.
        /// </summary>
        private readonly IDictionary<string, string> _adminPermissionsMap = new Dictionary<string, string>
        {
            { "SubFolders", "Units" },
            { "SubFolders.View", "Units.View" },
            { "SubFolders.Create", "Units.Create" },
            { "SubFolders.Edit", "Units.Edit" },
            { "SubFolders.Delete", "Units.Delete" }
        };

        public override void Up()
        {
            foreach (var mapping in _adminPermissionsMap)
            {
                // One statement is queued per mapping, passing the new name, the source name and
                // the role name.
                Sql(SqlCommandsHelpers.GetClonePermissionsQueryForRole(mapping.Key, mapping.Value, "Administrator"));
            }
        }

        public override void Down()
        {
            foreach (var mapping in _adminPermissionsMap)
            {
                // Down passes only each SubFolders name to the delete query, so the Units names
                // are not passed at all.
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(mapping.Key));
            }
        }
    }
}
