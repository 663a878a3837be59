/*
 * Renames permissions in [Permissions] by copying rows under a new name and then deleting rows
 * that match the old name. Up maps Processes to Packages, Releases to Processes and QueueItems to
 * Transactions, then removes Sessions rows and all rows that are not granted. Down reverses only
 * the three renames. Order matters because names are reused: Processes must be copied to Packages
 * and deleted before Releases is copied into Processes.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Renamed_Permission_Names : DbMigration
    {
        /// <summary>
        /// Slot 0 is the new name and slot 1 the old one. Each matching old row yields one new row
        /// with the same IsGranted, RoleId and TenantId, the current UTC time and the
        /// RolePermissionSetting discriminator. Old rows stay in place.
        /// </summary>
        private const string InsertScript =
            "INSERT INTO [Permissions] (Name, IsGranted, CreationTime, RoleId, Discriminator, TenantId) " +
            "SELECT '{0}', IsGranted, GETUTCDATE(), RoleId, 'RolePermissionSetting', TenantId " +
            "FROM (SELECT Id, IsGranted, RoleId, TenantId FROM [Permissions] WHERE Name LIKE '{1}') as old";
        /// <summary>
        /// The name is wrapped in % wildcards, so any permission whose name contains the text is
        /// deleted, for example "Releases" also removes "Releases.View".
        /// </summary>
        private const string DeleteScript = "DELETE FROM [Permissions] WHERE Name like '%{0}%'";
        private const string DeleteNotGrantedScript = "DELETE FROM [Permissions] WHERE IsGranted = 0";
        
        public override void Up()
        {
            UpdatePermissions("Processes", "Packages");
            DeletePermissions("Processes");

            UpdatePermissions("Releases", "Processes");
            DeletePermissions("Releases");

            // Existing Transactions rows are cleared first, so the copied QueueItems rows do not
            // sit beside older rows with the same names.
            DeletePermissions("Transactions");
            UpdatePermissions("QueueItems", "Transactions");
            DeletePermissions("QueueItems");

            DeletePermissions("Sessions");
            // Down does not restore the Sessions rows or the rows deleted here.
            DeleteNotGranted();
        }

        public override void Down()
        {
            UpdatePermissions("Processes", "Releases");
            DeletePermissions("Processes");

            UpdatePermissions("Packages", "Processes");
            DeletePermissions("Packages");

            UpdatePermissions("Transactions", "QueueItems");
            DeletePermissions("Transactions");
        }

        /// <summary>
        /// Issues five inserts, one for the base name and one each for the .View, .Edit, .Create
        /// and .Delete suffixes; for example, ("Releases", "Processes") copies Releases.Edit to
        /// Processes.Edit.
        /// </summary>
        private void UpdatePermissions(string oldPermissionName, string newPermissionName)
        {
            Sql(string.Format(InsertScript, newPermissionName, oldPermissionName));
            Sql(string.Format(InsertScript, newPermissionName + ".View", oldPermissionName + ".View"));
            Sql(string.Format(InsertScript, newPermissionName + ".Edit", oldPermissionName + ".Edit"));
            Sql(string.Format(InsertScript, newPermissionName + ".Create", oldPermissionName + ".Create"));
            Sql(string.Format(InsertScript, newPermissionName + ".Delete", oldPermissionName + ".Delete"));
        }

        private void DeletePermissions(string permissionName)
        {
            Sql(string.Format(DeleteScript, permissionName));
        }

        private void DeleteNotGranted()
        {
            Sql(DeleteNotGrantedScript);
        }
    }
}
