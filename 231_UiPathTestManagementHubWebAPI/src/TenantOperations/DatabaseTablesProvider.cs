/*
 * Describes the database schema and counts a tenant's in-flight background tasks across the
 * service's EF Core contexts. All contexts arrive through the constructor and are held in two
 * lists. Contexts derived from DbContextBase are both described and queried for tasks, while
 * external contexts, here the RBAC one, are only described. Get walks every entity type in each
 * model and builds table, column and foreign-key descriptions from model metadata alone.
 * GetRunningBackgroundTasksCountForTenant sends each context, by its type name, to a typed count
 * query and sums the results.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using UiPath.Platform.Rbac.Persistence;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Persistence;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Persistence;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.Orchestrator;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Persistence;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Redmine.Connector.Persistence;
using UiPath.TestManagementHub.Reporting.Persistence;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Sap.Connector.Persistence;
using UiPath.TestManagementHub.Search.Persistence;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Persistence;
using UiPath.TestManagementHub.TenantMigration.Persistence;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebHook.Connector.Persistence;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;
using UiPath.TestManagementHub.XRay.Connector.Persistence;

namespace UiPath.TestManagementHub.WebAPI.TenantOperations;

/// <inheritdoc />
public class DatabaseTablesProvider : IDatabaseTablesProvider
{
    /// <summary>
    /// The list order sets the order of entries in Get's result, and every context in this list is
    /// also scanned for tenant tasks.
    /// </summary>
    private readonly List<DbContextBase> _dbContexts;
    /// <summary>
    /// These contexts are not DbContextBase; they contribute schema information only and are never
    /// counted for tasks.
    /// </summary>
    private readonly List<DbContext> _externalDbContextSchemas;

    public DatabaseTablesProvider(TestManagementDbContext testManagementDbContext,
        OrchestratorDbContext orchestratorDbContext,
        AzureDevOpsConnectorDbContext azureDevOpsConnectorDbContext,
        JiraConnectorDbContext jiraConnectorDbContext,
        XRayConnectorDbContext xRayConnectorDbContext,
        ServiceNowConnectorDbContext serviceNowConnectorDbContext,
        WebHookConnectorDbContext hookConnectorDbContext,
        RedmineConnectorDbContext redmineConnectorDbContext,
        AttachmentDbContext attachmentDbContext,
        ReportingDbContext reportingDbContext,
        UserManagementDbContext userManagementDbContext,
        SearchIndexDbContext searchIndexDbContext,
        DataProtectionDbContext dataProtectionDbContext,
        Operations.Persistence.OperationsDbContext operationsDbContext,
        RbacDbContext rbacDbContext,
        QtestConnectorDbContext qTestConnectorDbContext,
        ProjectMigrationDbContext projectMigrationDbContext,
        SapConnectorDbContext sapConnectorDbContext,
        AISolutionsDbContext aiSolutionDbContext,
        TenantDecommissionDbContext tenantDecommissionDbContext,
        TenantMigrationDbContext tenantMigrationDbContext)
    {
        // The reporting, user management, search index, data protection and operations contexts
        // fall to the default branch of the task-count switch and add 0.
        _dbContexts = new List<DbContextBase>()
        {
            testManagementDbContext,
            orchestratorDbContext,
            azureDevOpsConnectorDbContext,
            jiraConnectorDbContext,
            xRayConnectorDbContext,
            serviceNowConnectorDbContext,
            hookConnectorDbContext,
            redmineConnectorDbContext,
            attachmentDbContext,
            reportingDbContext,
            userManagementDbContext,
            searchIndexDbContext,
            dataProtectionDbContext,
            operationsDbContext,
            qTestConnectorDbContext,
            projectMigrationDbContext,
            sapConnectorDbContext,
            aiSolutionDbContext,
            tenantDecommissionDbContext,
            tenantMigrationDbContext
        };

        _externalDbContextSchemas = new List<DbContext>()
        {
            rbacDbContext,
        };
    }

    /// <summary>
    /// Returns one entry per entity type rather than per distinct table, and the list is rebuilt on
    /// every call.
    /// </summary>
    public List<TableInfoDto> Get()
    {
        var infos = new List<TableInfoDto>();

        foreach (var dbContext in _dbContexts)
        {
            AddTableInfoToResultArray(dbContext, infos);
        }

        // External schemas are appended after all internal ones.
        foreach (var dbContext in _externalDbContextSchemas)
        {
            AddTableInfoToResultArray(dbContext, infos);
        }

        return infos;
    }

    /// <summary>
    /// With the current list, 14 contexts map to a task type, so this runs 14 COUNT queries and
    /// sums them; the other contexts add 0 without querying.
    /// </summary>
    public int GetRunningBackgroundTasksCountForTenant(Guid tenantId)
    {
        int result = 0;

        foreach (var dbContext in _dbContexts)
        {
            result += GetTenantRunningTaskCountForDbContext(dbContext, tenantId);
        }

        return result;
    }

    /// <summary>
    /// Dispatch compares the runtime type's simple Name, not the full type, so a context matches
    /// only when its class name equals one of these names exactly.
    /// </summary>
    public int GetTenantRunningTaskCountForDbContext(DbContextBase dbContext, Guid tenantId)
    {
        var type = dbContext.GetType();

        // TestManagementDbContext is counted through CoreBackgroundTaskInternal.
        // TenantMigrationDbContext and any unlisted context return 0 without a query.
        return type.Name switch
        {
            nameof(AISolutionsDbContext) =>
                GetTaskCount<AISolutionsBackgroundTask>(dbContext, tenantId),
            nameof(AttachmentDbContext) =>
                GetTaskCount<AttachmentBackgroundTask>(dbContext, tenantId),
            nameof(AzureDevOpsConnectorDbContext) =>
                GetTaskCount<AzureDevOpsBackgroundTask>(dbContext, tenantId),
            nameof(JiraConnectorDbContext) =>
                GetTaskCount<JiraBackgroundTask>(dbContext, tenantId),
            nameof(QtestConnectorDbContext) =>
                GetTaskCount<QtestBackgroundTask>(dbContext, tenantId),
            nameof(RedmineConnectorDbContext) =>
                GetTaskCount<RedmineBackgroundTask>(dbContext, tenantId),
            nameof(SapConnectorDbContext) =>
                GetTaskCount<SapBackgroundTask>(dbContext, tenantId),
            nameof(ServiceNowConnectorDbContext) =>
                GetTaskCount<ServiceNowBackgroundTask>(dbContext, tenantId),
            nameof(WebHookConnectorDbContext) =>
                GetTaskCount<WebHookBackgroundTask>(dbContext, tenantId),
            nameof(XRayConnectorDbContext) =>
                GetTaskCount<XRayBackgroundTask>(dbContext, tenantId),
            nameof(OrchestratorDbContext) =>
                GetTaskCount<OrchestratorBackgroundTask>(dbContext, tenantId),
            nameof(ProjectMigrationDbContext) =>
                GetTaskCount<ProjectMigrationBackgroundTask>(dbContext, tenantId),
            nameof(TenantDecommissionDbContext) =>
                GetTaskCount<TenantDecommissionBackgroundTask>(dbContext, tenantId),
            nameof(TestManagementDbContext) =>
                GetTaskCount<CoreBackgroundTaskInternal>(dbContext, tenantId),
            nameof(TenantMigrationDbContext) =>
                0,
            _ => 0,
        };
    }

    /// <summary>
    /// Counts the tenant's rows whose status is Ready (pending) or Running (executing); every other status is
    /// excluded. Each call runs one synchronous COUNT query. TTask must be an entity type in the
    /// given context's model, or the query fails.
    /// </summary>
    private static int GetTaskCount<TTask>(DbContextBase dbContext, Guid tenantId)
        where TTask : BackgroundTaskInfo<Guid?, Guid?>
    {
        // Example: a tenant with 2 Ready tasks, 1 Running task and 4 tasks in other statuses gives
        // 3; rows of other tenants are filtered out in the same query.
        return dbContext.Set<TTask>()
            .Count(task => task.TenantId == tenantId
                    && (task.Status == BackgroundTaskStatus.Running || task.Status == BackgroundTaskStatus.Ready));
    }

    /// <summary>
    /// Reads only model metadata, so no database round trip occurs; names, types and keys come from
    /// the EF Core mapping.
    /// </summary>
    private static void AddTableInfoToResultArray(DbContext dbContext, List<TableInfoDto> result)
    {
        foreach (var entityType in dbContext.Model.GetEntityTypes())
        {
            result.Add(new TableInfoDto()
            {
                Name = entityType.GetTableName()!,
                TypeName = entityType.Name,
                Schema = entityType.GetSchema()!,
                Columns = entityType.GetProperties().Select(c => new ColumnDto()
                {
                    Name = c.GetColumnBaseName(),
                    Type = c.GetColumnType(),
                    IsPrivateKey = c.IsPrimaryKey(),
                }).ToList(),
                AssociatedTables = entityType.GetForeignKeys().Select(fk => new TableInfoDto()
                {

                    Name = fk.PrincipalEntityType.GetTableName()!,
                    Schema = fk.PrincipalEntityType.GetSchema()!,
                }).ToList(),
            });
        }
    }
}
