using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_Packages_Permissions_To_Robot_Role : DbMigration, IMigrationMetadata
    {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Packages_Permissions_To_Robot_Role));
        
        string IMigrationMetadata.Id
        {
            get { return "201803091224487_Add_Packages_Permissions_To_Robot_Role"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            Sql(UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses.TSql.GetSqlFromResouce("AddPackagesPermissionsToRobotRole", "DeletePermissions.sql"));
            Sql(UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses.TSql.GetSqlFromResouce("AddPackagesPermissionsToRobotRole", "InsertPermissions.sql"));
        }

        public override void Down()
        {
            Sql(UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses.TSql.GetSqlFromResouce("AddPackagesPermissionsToRobotRole", "DeletePermissions.sql"));
        }
    }
}
