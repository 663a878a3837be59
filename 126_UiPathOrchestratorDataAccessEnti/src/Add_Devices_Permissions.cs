/*
 * Migration that, on Up, runs one helper-built SQL statement for each pair in a fixed map of
 * "Machines" permission names to "Robots" permission names. On Down, it runs a delete statement
 * built from each key alone.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

    public partial class Add_Devices_Permissions : DbMigration
    {
        /// <summary>
        /// Key is passed first and value second to the clone helper. Only keys reach the delete
        /// helper, so values are never touched on Down.
        /// </summary>
        private readonly Dictionary<string, string> _permissionsMap = new Dictionary<string, string>()
        {
            { "Machines", "Robots" },
            { "Machines.View", "Robots.View" },
            { "Machines.Edit", "Robots.Edit" },
            { "Machines.Create", "Robots.Create" },
            { "Machines.Delete", "Robots.Delete" }
        };

        public override void Up()
        {
            foreach (var permission in _permissionsMap)
            {
                Sql(SqlCommandsHelpers.GetClonePermissionsQuery(permission.Key, permission.Value));
            }
        }
        
        public override void Down()
        {
            foreach (var permission in _permissionsMap)
            {
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(permission.Key));
            }
        }
    }
}
