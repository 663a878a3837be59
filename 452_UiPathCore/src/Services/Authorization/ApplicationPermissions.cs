/*
 * Describes the built-in role permission sets as plain objects. A PermissionTypes holds four
 * flags, a PermissionsList holds one PermissionTypes per area, and ApplicationPermissions builds
 * one list for Administrator and one for Robot. Administrator gets every flag on every area. Robot
 * gets view on Settings, Robots, Packages, Assets, Queues and Transactions, edit and create on
 * Transactions, create only on Logs, and nothing elsewhere.
 */
namespace UiPath.Core.Services.Authorization
{
    /// <summary>
    /// Both sets are rebuilt on each new instance, and the properties are settable, so either list
    /// can be replaced afterwards.
    /// </summary>
    public class ApplicationPermissions
    {
        public PermissionsList Administrator { get; set; }
        public PermissionsList Robot { get; set; }

        public ApplicationPermissions()
        {
            // Every area is set to all true here, including Roles and Users, which the
            // PermissionsList constructor leaves null.
            Administrator = new PermissionsList
            {
                Settings = new PermissionTypes(all: true),
                Robots = new PermissionTypes(all: true),
                Packages = new PermissionTypes(all: true),
                Processes = new PermissionTypes(all: true),
                Assets = new PermissionTypes(all: true),
                Environments = new PermissionTypes(all: true),
                Queues = new PermissionTypes(all: true),
                Transactions = new PermissionTypes(all: true),
                Jobs = new PermissionTypes(all: true),
                Schedules = new PermissionTypes(all: true),
                Logs = new PermissionTypes(all: true),
                Roles = new PermissionTypes(all: true),
                Users = new PermissionTypes(all: true),
                Audit = new PermissionTypes(all: true),
                Alerts = new PermissionTypes(all: true)
            };

            // Audit is not listed, so Robot keeps the all-false Audit set by the PermissionsList
            // constructor, which runs before the object initializer.
            Robot = new PermissionsList
            {
                Settings = new PermissionTypes(view: true, edit: false, create: false, delete: false),
                Robots = new PermissionTypes(view: true, edit: false, create: false, delete: false),
                Packages = new PermissionTypes(view: true, edit: false, create: false, delete: false),
                Processes = new PermissionTypes(view: false, edit: false, create: false, delete: false),
                Assets = new PermissionTypes(view: true, edit: false, create: false, delete: false),
                Environments = new PermissionTypes(view: false, edit: false, create: false, delete: false),
                Queues = new PermissionTypes(view: true, edit: false, create: false, delete: false),
                Transactions = new PermissionTypes(view: true, edit: true, create: true, delete: false),
                Jobs = new PermissionTypes(view: false, edit: false, create: false, delete: false),
                Schedules = new PermissionTypes(view: false, edit: false, create: false, delete: false),
                Logs = new PermissionTypes(view: false, edit: false, create: true, delete: false),
                Roles = new PermissionTypes(all: false),
                Users = new PermissionTypes(all: false),
                Alerts = new PermissionTypes(all: false)
            };
        }
    }

    /// <summary>
    /// A new list starts with all flags off for each area except Roles and Users, which stay null
    /// until an initializer sets them.
    /// </summary>
    public class PermissionsList
    {
        public PermissionTypes Settings { get; set; }
        public PermissionTypes Robots { get; set; }
        public PermissionTypes Processes { get; set; }
        public PermissionTypes Packages { get; set; }
        public PermissionTypes Assets { get; set; }
        public PermissionTypes Environments { get; set; }
        public PermissionTypes Queues { get; set; }
        public PermissionTypes Transactions { get; set; }
        public PermissionTypes Jobs { get; set; }
        public PermissionTypes Schedules { get; set; }
        public PermissionTypes Logs { get; set; }
        public PermissionTypes Roles { get; set; }
        public PermissionTypes Users { get; set; }
        public PermissionTypes Audit { get; set; }
        public PermissionTypes Alerts { get; set; }

        public PermissionsList()
        {
            // Roles and Users are not set here, so reading them on a list built without an
            // initializer gives null.
            Settings = new PermissionTypes(all: false);
            Robots = new PermissionTypes(all: false);
            Processes = new PermissionTypes(all: false);
            Packages = new PermissionTypes(all: false);
            Assets = new PermissionTypes(all: false);
            Environments = new PermissionTypes(all: false);
            Queues = new PermissionTypes(all: false);
            Transactions = new PermissionTypes(all: false);
            Jobs = new PermissionTypes(all: false);
            Schedules = new PermissionTypes(all: false);
            Logs = new PermissionTypes(all: false);
            Audit = new PermissionTypes(all: false);
            Alerts = new PermissionTypes(all: false);
        }
    }

    public class PermissionTypes
    {
        /// <summary>
        /// Sets each flag on its own, for areas with a mix, e.g. Robot Logs: view false, edit
        /// false, create true, delete false.
        /// </summary>
        public PermissionTypes(bool view, bool edit, bool create, bool delete)
        {
            View = view;
            Edit = edit;
            Create = create;
            Delete = delete;
        }

        /// <summary>
        /// A shortcut that sets all four flags to the same value.
        /// </summary>
        public PermissionTypes(bool all)
        {
            View = all;
            Edit = all;
            Create = all;
            Delete = all;
        }

        public bool View { get; set; }
        public bool Edit { get; set; }
        public bool Create { get; set; }
        public bool Delete { get; set; }
    }
}
