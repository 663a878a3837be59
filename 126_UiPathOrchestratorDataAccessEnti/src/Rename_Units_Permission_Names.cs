/*
 * Renames permissions by prefix through one shared UPDATE template, run with the prefixes in one
 * order by Up and swapped by Down.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Rename_Units_Permission_Names : DbMigration
    {
        private const string OldPermissionNamePrefix = "OrganizationUnits";

        private const string NewPermissionNamePrefix = "Units";

        /// <summary>
        /// The LIKE filter selects names starting with {0}, but REPLACE swaps every occurrence
        /// within them. For example, 'OrganizationUnits.View' becomes 'Units.View'.
        /// </summary>
        private const string UpdatePermissionNameScript = "UPDATE Permissions SET Name = REPLACE(Name, '{0}', '{1}') WHERE Name LIKE '{0}%'";

        public override void Up()
        {
            Sql(string.Format(UpdatePermissionNameScript, OldPermissionNamePrefix, NewPermissionNamePrefix));
        }

        public override void Down()
        {
            Sql(string.Format(UpdatePermissionNameScript, NewPermissionNamePrefix, OldPermissionNamePrefix));
        }
    }
}
