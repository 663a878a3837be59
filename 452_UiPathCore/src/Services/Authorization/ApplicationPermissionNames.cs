/*
 * Defines the permission name strings, each made of an area and an action joined by a dot, e.g.
 * "Assets.Edit". Most areas have View, Edit, Create and Delete; Audit and Alerts define only View.
 */
namespace UiPath.Core.Services.Authorization
{
    /// <summary>
    /// The class holds only constants. Its areas and actions line up with the PermissionsList
    /// properties and PermissionTypes flags in ApplicationPermissions.
    /// </summary>
    public class ApplicationPermissionNames
    {
        /// <summary>
        /// Being const, each string is copied into callers when they compile, so changing a value
        /// needs those callers rebuilt.
        /// </summary>
        public const string SettingsView = "Settings.View";
        public const string SettingsEdit = "Settings.Edit";
        public const string SettingsCreate = "Settings.Create";
        public const string SettingsDelete = "Settings.Delete";

        public const string RobotsView = "Robots.View";
        public const string RobotsEdit = "Robots.Edit";
        public const string RobotsCreate = "Robots.Create";
        public const string RobotsDelete = "Robots.Delete";

        public const string ProcessesView = "Processes.View";
        public const string ProcessesEdit = "Processes.Edit";
        public const string ProcessesCreate = "Processes.Create";
        public const string ProcessesDelete = "Processes.Delete";

        public const string PackagesView = "Packages.View";
        public const string PackagesEdit = "Packages.Edit";
        public const string PackagesCreate = "Packages.Create";
        public const string PackagesDelete = "Packages.Delete";

        public const string AssetsView = "Assets.View";
        public const string AssetsEdit = "Assets.Edit";
        public const string AssetsCreate = "Assets.Create";
        public const string AssetsDelete = "Assets.Delete";

        public const string EnvironmentsView = "Environments.View";
        public const string EnvironmentsEdit = "Environments.Edit";
        public const string EnvironmentsCreate = "Environments.Create";
        public const string EnvironmentsDelete = "Environments.Delete";

        public const string QueuesView = "Queues.View";
        public const string QueuesEdit = "Queues.Edit";
        public const string QueuesCreate = "Queues.Create";
        public const string QueuesDelete = "Queues.Delete";

        /// <summary>
        /// Transactions is the one area where the Robot set in ApplicationPermissions may view,
        /// edit and create.
        /// </summary>
        public const string TransactionsView = "Transactions.View";
        public const string TransactionsEdit = "Transactions.Edit";
        public const string TransactionsCreate = "Transactions.Create";
        public const string TransactionsDelete = "Transactions.Delete";

        public const string JobsView = "Jobs.View";
        public const string JobsEdit = "Jobs.Edit";
        public const string JobsCreate = "Jobs.Create";
        public const string JobsDelete = "Jobs.Delete";

        public const string SchedulesView = "Schedules.View";
        public const string SchedulesEdit = "Schedules.Edit";
        public const string SchedulesCreate = "Schedules.Create";
        public const string SchedulesDelete = "Schedules.Delete";

        /// <summary>
        /// For Logs, the Robot set in ApplicationPermissions is granted only Create.
        /// </summary>
        public const string LogsView = "Logs.View";
        public const string LogsEdit = "Logs.Edit";
        public const string LogsCreate = "Logs.Create";
        public const string LogsDelete = "Logs.Delete";

        public const string RolesView = "Roles.View";
        public const string RolesEdit = "Roles.Edit";
        public const string RolesCreate = "Roles.Create";
        public const string RolesDelete = "Roles.Delete";

        public const string UsersView = "Users.View";
        public const string UsersEdit = "Users.Edit";
        public const string UsersCreate = "Users.Create";
        public const string UsersDelete = "Users.Delete";

        /// <summary>
        /// Only View is defined for Audit, while PermissionTypes in ApplicationPermissions still
        /// carries all four flags for it.
        /// </summary>
        public const string AuditView = "Audit.View";

        /// <summary>
        /// Alerts likewise has only a View name, though the Administrator set turns on all four
        /// Alerts flags.
        /// </summary>
        public const string AlertsView = "Alerts.View";

    }
}
