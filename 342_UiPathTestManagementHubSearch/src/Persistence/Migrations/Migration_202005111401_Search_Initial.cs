/*
 * Creates a schema and, inside it, a SearchIndex table whose GUID primary key is generated by the
 * database when an insert omits it, plus a strategy name, start and finish times and two further
 * GUID columns.
 */
using FluentMigrator;
using static UiPath.TestManagementHub.Common.Database.CustomTokenGenerator;

namespace UiPath.TestManagementHub.Search.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(StageTag.Development, StageTag.Staging, StageTag.Production)]
    [Migration(20205111401)]
    public class Migration_202005111401_Search_Initial : Migration
    {
        /// <summary>
        /// Passed to both the schema creation and the table, so the table always lands in the
        /// schema created just before it.
        /// </summary>
        private const string SrchSchema = "dbo.srch";

        public override void Up()
        {
            Create.Schema(SrchSchema);

            // Only finished_at may be left NULL on insert; id falls back to a new GUID, and every
            // other column must be supplied.
            Create.Table("SearchIndex")
                .InSchema(SrchSchema)
                .WithColumn("id")
                    .AsGuid()
                    .NotNullable()
                    .PrimaryKey()
                    .WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("strategy")
                    .AsString(255)
                    .NotNullable()
                .WithColumn("started_at")
                    .AsDateTime()
                    .NotNullable()
                .WithColumn("finished_at")
                    .AsDateTime()
                    .Nullable()
                .WithColumn("done_by")
                    .AsGuid()
                    .NotNullable()
                .WithColumn("correlation_id")
                    .AsGuid()
                    .NotNullable();
            
        }

        /// <summary>
        /// Rolling back past this migration raises NotSupportedException, so a down run never drops
        /// the schema or table.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
