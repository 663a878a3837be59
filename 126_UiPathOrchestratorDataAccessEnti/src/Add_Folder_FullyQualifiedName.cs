/*
 * Adds FullyQualifiedName to OrganizationUnits with an index led by TenantId and IsDeleted, then
 * seeds it from DisplayName.
 */
using System.Data.Entity.Migrations;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_Folder_FullyQualifiedName : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.OrganizationUnits", "FullyQualifiedName", c => c.String(maxLength: 903));
            Sql("CREATE NONCLUSTERED INDEX [IX_FullyQualifiedName] ON [dbo].[OrganizationUnits] ([TenantId], [IsDeleted], [FullyQualifiedName])");
            // Only rows that are not deleted are seeded; deleted rows keep a null
            // FullyQualifiedName.
            Sql(@"UPDATE [dbo].[OrganizationUnits]
                  SET [FullyQualifiedName] = [DisplayName] 
                  WHERE [IsDeleted] = 0");
        }

        public override void Down()
        {
            // The index is dropped first, because the column cannot be dropped while an index uses
            // it.
            DropIndex("dbo.OrganizationUnits", "IX_FullyQualifiedName");
            DropColumn("dbo.OrganizationUnits", "FullyQualifiedName");
        }
    }
}
