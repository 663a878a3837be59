/*
 * Migration that passes each Monitoring permission name, with its paired Audit name, to the
 * clone-query helper on upgrade and runs the SQL it returns; on rollback it runs the delete-query
 * SQL for each Monitoring name.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Collections.Generic;    
    using System.Data.Entity.Migrations;
    using Util;

    public partial class Add_Monitoring_Permissions : DbMigration
    {
        /// <summary>
        /// Keys are the names this migration adds, and values are the names paired with them; Down
        /// reads only the keys.
        /// </summary>
        private readonly Dictionary<string, string> _permissionsMap = new Dictionary<string, string>
        {
            { "Monitoring", "Audit"},
            { "Monitoring.View", "Audit.View"},
            { "Monitoring.Edit", "Audit.Edit"},
            { "Monitoring.Create", "Audit.Create"},
            { "Monitoring.Delete", "Audit.Delete"},
        };

        public override void Up()
        {
            foreach (var idx in _permissionsMap)
            {
                Sql(SqlCommandsHelpers.GetClonePermissionsQuery(idx.Key, idx.Value));
            }
        }
        
        public override void Down()
        {
            foreach (var idx in _permissionsMap)
            {
                // Only the key goes to the delete helper, so rollback is driven by the same names
                // Up added.
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(idx.Key));
            }
        }
    }
}
