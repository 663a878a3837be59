/*
 * Creates the tenantdecom schema that the later migrations and the DbContext target; Down drops it
 * again, reversing Up on rollback.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Attributes;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TenantDecommission.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Tags(Tags.V1)]
[Tags(Tags.Development, Tags.Staging, Tags.Production)]
[Migration(202212222001, TransactionBehavior.None)]
public class Migration_202212222001_AddTenantDecommissionSchema : Migration
{
    public override void Up()
    {
        Create.Schema("tenantdecom");
    }

    public override void Down()
    {
        Delete.Schema("tenantdecom");
    }
}
