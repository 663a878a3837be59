/*
 * Adds ExecutionMedia permissions by cloning existing Logs permission grants for two roles, and
 * deletes them again on rollback.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    /// <inheritdoc />
    public partial class Add_ExecutionMedia_Permissions : DbMigration
    {
        /// <summary>
        /// Each key is a new permission name and each value is the existing permission whose grants
        /// are copied for the Administrator role.
        /// </summary>
        private readonly Dictionary<string, string> _adminPermissionsMap = new Dictionary<string, string>
        {
            { "ExecutionMedia", "Logs" },
            { "ExecutionMedia.View", "Logs.View" },
        };

        /// <summary>
        /// This map is used the same way for the Robot role, pairing ExecutionMedia.Create with
        /// Logs.Create.
        /// </summary>
        private readonly Dictionary<string, string> _robotPermissionsMap = new Dictionary<string, string>
        {
            { "ExecutionMedia", "Logs" },
            {"ExecutionMedia.Create", "Logs.Create"}
        };

        /// <inheritdoc />
        public override void Up()
        {
            foreach (var permission in _adminPermissionsMap)
            {
                // For example, the entry ExecutionMedia.View → Logs.View copies Administrator's
                // Logs.View grant under the new name.
                Sql(SqlCommandsHelpers.GetClonePermissionsQueryForRole(permission.Key, permission.Value, "Administrator"));
            }

            foreach (var permission in _robotPermissionsMap)
            {
                // The role name here is Robot, so only Robot grants of the Logs permissions are
                // cloned.
                Sql(SqlCommandsHelpers.GetClonePermissionsQueryForRole(permission.Key, permission.Value, "Robot"));
            }
        }

        /// <inheritdoc />
        public override void Down()
        {
            foreach (var permission in _adminPermissionsMap)
            {
                // Deletion uses only the new permission name, so it removes every grant of that
                // name regardless of role.
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(permission.Key));
            }

            foreach (var permission in _robotPermissionsMap)
            {
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(permission.Key));
            }
        }
    }
}
