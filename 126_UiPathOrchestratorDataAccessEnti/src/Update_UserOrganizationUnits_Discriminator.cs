namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class Update_UserOrganizationUnits_Discriminator : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AlterColumn("dbo.UserOrganizationUnits", "Discriminator", c => c.String(nullable: false, maxLength: 128, defaultValue: "UiUserOrganizationUnitRole"));
            Sql(@"UPDATE [dbo].[UserOrganizationUnits]
                SET [Discriminator] = 'UiUserOrganizationUnitRole'");
        }
        
        public override void Down()
        {
            AlterColumn("dbo.UserOrganizationUnits", "Discriminator", c => c.String(nullable: false, maxLength: 128, defaultValue: "UserOrganizationUnit"));
            Sql($@"UPDATE uou
                SET uou.[Discriminator] = '{"UserOrganizationUnit"}'
                FROM [dbo].[UserOrganizationUnits] AS uou
                INNER JOIN [dbo].[OrganizationUnits] AS ou ON ou.[Id] = uou.[OrganizationUnitId]
                WHERE uou.[RoleId] IS NULL AND
                      ou.[ProvisionType] = {(int)ProvisionType.Automatic} AND
                      ou.[PermissionModel] = {(int)PermissionRolesModel.UiPath}");
        }
    }
}
