/*
 * Removes the length cap on AssetValues.Value; Down puts back the 4000-character limit.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Remove_AssetValue_Limit : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.AssetValues", "Value", c => c.String());
        }

        public override void Down()
        {
            // This fails if any stored value exceeds 4000 characters.
            AlterColumn("dbo.AssetValues", "Value", c => c.String(maxLength: 4000));
        }
    }
}
