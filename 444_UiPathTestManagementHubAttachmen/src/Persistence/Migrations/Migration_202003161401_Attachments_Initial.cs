/*
 * Creates the attachments store from nothing: Up makes a schema and then an Attachments table
 * inside it, and Down refuses to undo it. FluentMigrator runs it by its Migration version number,
 * after any lower-numbered migration and before any higher one.
 */
using System;
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202003161401)]
    public class Migration_202003161401_Attachments_Initial : Migration
    {
        /// <summary>
        /// Full schema name given to both Create.Schema and InSchema, so the table lands in the
        /// schema made just before it.
        /// </summary>
        private const string AttachSchema = "dbo.attch";

        public override void Down()
        {
            // Throwing makes any rollback that reaches this version fail instead of dropping the
            // table and its rows.
            throw new NotSupportedException("Rolling back the initial attachments migration is not supported.");
        }

        public override void Up()
        {
            // The schema must exist before a table can be created in it, hence this order.
            Create.Schema(AttachSchema);
            Create
                .Table("Attachments")
                .InSchema(AttachSchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("object_id").AsGuid().NotNullable()
                .WithColumn("location").AsString().NotNullable()
                .WithColumn("file_name").AsString().NotNullable()
                .WithColumn("file_extension").AsString().Nullable()
                .WithColumn("file_size").AsInt64().NotNullable()
                .WithColumn("object_type").AsString().NotNullable()
                .WithColumn("source").AsString().NotNullable()
                .WithColumn("is_active").AsBoolean().NotNullable()
                .WithColumn("created").AsDateTime().NotNullable()
                .WithColumn("created_by").AsGuid().NotNullable()
                .WithColumn("correlation_id").AsGuid().NotNullable();
        }
    }
}
