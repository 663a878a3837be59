/*
 * Creates the connector's first database objects: a schema holding a Connections table, where each
 * row has a generated Guid key, a server address, credentials, a project key, a Test Manager
 * project id, an optional web address and a generated token. A unique constraint on token then
 * stops two connections from sharing one. Down undoes the steps in reverse order.
 */
using FluentMigrator;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202005191040)]
    public class Migration_202005191040_Xray_Initial : FluentMigrator.Migration
    {
        private const string XRaySchema = "dbo.conn.xray";

        public override void Up()
        {
            Create.Schema(XRaySchema);

            Create.Table("Connections")
                .InSchema(XRaySchema)
                .WithColumn("id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("server_url").AsString(int.MaxValue).NotNullable()
                .WithColumn("username").AsString().NotNullable()
                .WithColumn("password").AsString().NotNullable()
                .WithColumn("project_key").AsString().NotNullable()
                .WithColumn("tm_project_id").AsGuid().NotNullable()
                .WithColumn("web_url").AsString(int.MaxValue).Nullable()
                .WithColumn("token").AsString().NotNullable().WithDefaultValue(SystemMethods.NewGuid);

            Create.UniqueConstraint("UC_Token")
                .OnTable("Connections")
                .WithSchema(XRaySchema)
                .Column("token");
        }

        public override void Down()
        {
            // The constraint is dropped first, the reverse of the order in Up.
            Delete.UniqueConstraint("UC_Token").FromTable("Connections").InSchema(XRaySchema);
            Delete.Table("Connections").InSchema(XRaySchema);
        }
    }
}
