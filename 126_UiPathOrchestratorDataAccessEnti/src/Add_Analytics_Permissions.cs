using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Analytics_Permissions : DbMigration, IMigrationMetadata
    {
        private readonly HashSet<string> _adminPermissions = new HashSet<string>
        {
            "Analytics",
            "Analytics.View",
            "Analytics.Edit"
        };

        public override void Up()
        {
            foreach (var permission in _adminPermissions)
            {
                Sql(SqlCommandsHelpers.GetAddPermissionsForRoleQuery(permission, "Administrator"));
            }
        }

        public override void Down()
        {
            foreach (var permission in _adminPermissions)
            {
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(permission));
            }
        }

        string IMigrationMetadata.Id
        {
            get { return "201907231945531_Add_Analytics_Permissions"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        readonly ResourceManager Resources = new ResourceManager(typeof(Add_Analytics_Permissions));
    }
}
