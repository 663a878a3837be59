/*
 * Applies the inherited AddTenantIdFromProjectMigrationBase migration to tmatt.Attachments,
 * joining through the ProjectId column; the three overridden properties are all this class
 * supplies, and the base class does the work.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Attachment.Persistence.Migrations;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012071130)]
    public class Migration_202012071130_AddTenantIdFromProjectToAttachment : AddTenantIdFromProjectMigrationBase
    {
        protected override string TableName => "Attachments";

        protected override string SchemaName => "tmatt";

        protected override string JoinColumnName => "ProjectId";
    }
}
