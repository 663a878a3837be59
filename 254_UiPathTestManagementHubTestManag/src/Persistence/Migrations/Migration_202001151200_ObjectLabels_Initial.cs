/*
 * Creates the dbo.label schema and its ObjectLabels table, which ties a named label to one object
 * within one project and records who created and last updated it and when. The id defaults to a
 * new GUID. A unique constraint keeps each name once per object, and two indexes serve lookups by
 * name and by object. Down throws, so the migration is one-way.
 */
using System;
using FluentMigrator;
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202001151200, TransactionBehavior.Default)]
    public class Migration_202001151200_ObjectLabels_Initial : Migration
    {
        // schema
        private const string LblSchema = "dbo.label";

        public override void Up()
        {
            Create.Schema(LblSchema);

            // table: ObjectLabels
            Create.Table("ObjectLabels").InSchema(LblSchema)
            .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("object_id").AsGuid().NotNullable()
            .WithColumn("project_id").AsGuid().NotNullable()
            .WithColumn("object_type").AsString().NotNullable()
            .WithColumn("name").AsString().NotNullable()
            .WithColumn("description").AsString(int.MaxValue).Nullable()
            .WithColumn("created").AsDateTime().NotNullable()
            .WithColumn("created_by").AsGuid().NotNullable()
            .WithColumn("updated").AsDateTime().NotNullable()
            .WithColumn("updated_by").AsGuid().NotNullable();

            // Pairs object_id with name, so a second label named TAG1 on the same object is
            // rejected, while the same name on another object is allowed.
            Create.UniqueConstraint("IQ_ObjectLabels_1").OnTable("ObjectLabels").WithSchema(LblSchema)
                .Columns("object_id", "name");

            Create.Index("IX_ObjectLabels_2").OnTable("ObjectLabels").InSchema(LblSchema)
                .OnColumn("name");
            Create.Index("IX_ObjectLabels_3").OnTable("ObjectLabels").InSchema(LblSchema)
                .OnColumn("object_id");

        }
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
