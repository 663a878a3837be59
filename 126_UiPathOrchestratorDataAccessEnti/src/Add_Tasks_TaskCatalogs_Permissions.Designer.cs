namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Tasks_TaskCatalogs_Permissions : DbMigration, IMigrationMetadata
    {
        private readonly HashSet<string> _adminPermissions =
            new HashSet<string>
            {
                "Tasks",
                "Tasks.View",
                "Tasks.Create",
                "Tasks.Edit",
                "Tasks.Delete",
                "TaskCatalogs",
                "TaskCatalogs.View",
                "TaskCatalogs.Create",
                "TaskCatalogs.Edit",
                "TaskCatalogs.Delete",
            };

        private readonly HashSet<string> _robotPermissions =
            new HashSet<string>
            {
                "Tasks",
                "Tasks.View",
                "Tasks.Create",
            };

        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Tasks_TaskCatalogs_Permissions));

        public override void Up()
        {
            foreach (var adminPerm in _adminPermissions)
            {
                Sql(SqlCommandsHelpers.GetAddPermissionsForRoleQuery(adminPerm, "Administrator"));
            }

            foreach (var robotPerm in _robotPermissions)
            {
                Sql(SqlCommandsHelpers.GetAddPermissionsForRoleQuery(robotPerm, "Robot"));
            }
        }

        public override void Down()
        {
            foreach (var adminPerm in _adminPermissions)
            {
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(adminPerm));
            }

            foreach (var robotPerm in _robotPermissions)
            {
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(robotPerm));
            }
        }

        string IMigrationMetadata.Id
        {
            get { return "201905100541224_Add_Tasks_TaskCatalogs_Permissions"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
