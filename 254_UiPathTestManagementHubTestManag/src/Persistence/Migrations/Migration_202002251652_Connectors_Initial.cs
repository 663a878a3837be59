/*
 * Creates the connector store when this migration is applied: a new schema holding one Connectors
 * table keyed by a GUID, with name, type, project and audit columns.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202002251652)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202002251652_Connectors_Initial : Migration
    {
        private const string ConnSchema = "dbo.conn";

        public override void Up()
        {
            Create.Schema(ConnSchema);

            // When an insert gives no id, the database fills it with a new GUID. Description is
            // the only nullable column, and its int.MaxValue size asks FluentMigrator for an
            // unbounded string.
            Create.Table("Connectors")
                .InSchema(ConnSchema)
                    .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                    .WithColumn("name").AsString().NotNullable()
                    .WithColumn("description").AsString(int.MaxValue).Nullable()
                    .WithColumn("type").AsString().NotNullable()
                    .WithColumn("project_id").AsGuid().NotNullable()
                    .WithColumn("created").AsDateTime().NotNullable()
                    .WithColumn("created_by").AsGuid().NotNullable()
                    .WithColumn("updated").AsDateTime().NotNullable()
                    .WithColumn("updated_by").AsGuid().NotNullable();
        }

        public override void Down() => throw new System.NotSupportedException();
    }
}
