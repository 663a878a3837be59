using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_TaskAssignment_Permissions : DbMigration, IMigrationMetadata
    {
        private readonly HashSet<string> _adminPermissions = new HashSet<string>()
        {
            "TaskAssignment",
            "TaskAssignment.Create",
        };

        public override void Up()
        {
            foreach (var perm in _adminPermissions)
                Sql(SqlCommandsHelpers.GetAddPermissionsForRoleQuery(perm, "Administrator"));
        }
        
        public override void Down()
        {
            foreach (var perm in _adminPermissions)
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(perm));
        }

        string IMigrationMetadata.Id
        {
            get { return "201906110548272_Add_TaskAssignment_Permissions"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_TaskAssignment_Permissions));
    }
}
