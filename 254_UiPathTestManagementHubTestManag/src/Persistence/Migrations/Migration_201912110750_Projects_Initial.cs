/*
 * Creates the project schema and its Projects table as FluentMigrator migration 201912110750,
 * applied only under the listed tags. Up builds the schema, table and prefix constraint in that
 * order; Down cannot revert it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// TransactionBehavior.None runs these steps outside a transaction, so a failure partway leaves
    /// earlier steps applied.
    /// </summary>
    [Migration(201912110750, TransactionBehavior.None)]
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_201912110750_Projects_Initial : Migration
    {
        private const string ProjSchema = "dbo.proj";

        public override void Up()
        {
            Create.Schema(ProjSchema);

            Create.Table("Projects")
                  .InSchema(ProjSchema)
                  .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                  .WithColumn("name").AsString().NotNullable()
                  .WithColumn("project_prefix").AsString().NotNullable()
                  .WithColumn("description").AsString(int.MaxValue).Nullable()
                  .WithColumn("created").AsDateTime().NotNullable()
                  .WithColumn("created_by").AsGuid().NotNullable()
                  .WithColumn("updated").AsDateTime().NotNullable()
                  .WithColumn("updated_by").AsGuid().NotNullable();

            // Makes the database reject a second project with the same prefix.
            Create.UniqueConstraint("UQ_project_prefix")
                  .OnTable("Projects")
                  .WithSchema(ProjSchema)
                  .Column("project_prefix");

        }

        public override void Down()
        {
            // Any rollback past this version fails here.
            throw new System.NotSupportedException();
        }
    }
}
