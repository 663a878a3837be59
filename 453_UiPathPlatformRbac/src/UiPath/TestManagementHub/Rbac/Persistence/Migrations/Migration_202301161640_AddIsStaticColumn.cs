/*
 * Adds a required IsStatic flag to rbac.Roles, marking every existing row as 1 while rows inserted
 * later default to false.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Rbac.Persistence.Migrations
{
	[Tags("V1")]
	[Tags("Development", "Staging", "Production")]
	[Migration(202301161640)]
	public class Migration_202301161640_AddIsStaticColumn : Migration
	{
		public override void Up()
		{
			// Nullable at first, so the column can be added to a table that already has rows.
			Alter
				.Table("Roles")
				.InSchema("rbac")
				.AddColumn("IsStatic")
				.AsBoolean()
				.Nullable();

			Update
				.Table("Roles")
				.InSchema("rbac")
				.Set(new { IsStatic = 1 })
				.AllRows();

			// NotNullable only succeeds because the update above filled every row.
			Alter
				.Table("Roles")
				.InSchema("rbac")
				.AlterColumn("IsStatic")
				.AsBoolean()
				.NotNullable()
				.WithDefaultValue(false);
		}

		public override void Down()
		{
			Delete
				.Column("IsStatic")
				.FromTable("Roles")
				.InSchema("rbac");
		}
	}
}
