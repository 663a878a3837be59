/*
 * Stores audit records in the database and turns stored records back into readable, localized
 * operation text. Writes arrive as one AuditorInfo header, inserted by InsertInfo and later
 * replaced by UpdateInfo. Its returned id links a batch of AuditorEntry detail rows written by
 * InsertEntriesAsync, and every write runs under the record's own tenant. Reads relax the
 * soft-delete and tenant filters and then apply their own tenant visibility rules. FindAllAsync
 * runs each result through GetOperationText, which picks a resource format by component, then by
 * action, parsing logged Parameters or entity CustomData JSON where the wording depends on call
 * details.
 */
using Abp.Auditing;
using Abp.Domain.Uow;
using Abp.Logging;
using Abp.Timing;
using Abp.UI;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Jobs;
using UiPath.Orchestrator.Application.Dto.Mappings.Audit;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Application.Services.Export;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model.Audit;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Options;
using UiPath.Orchestrator.Core.Services.Audit;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Extensibility;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Application.Audit
{
    /// <summary>
    /// Implements IAuditStore on top of the audit log and audit entity managers, inheriting
    /// Session, Mapper, UnitOfWorkManager, TenantManager and Logger from the application service
    /// base.
    /// </summary>
    public class AuditDatabaseStore : UiPathAppServiceBase, IAuditStore
    {
        /// <summary>
        /// Holds the audit header rows (UiAuditLog): InsertInfo and UpdateInfo write through it,
        /// FindAllAsync and FindEntriesAsync read through it, and Export hands it to the export
        /// builder.
        /// </summary>
        private readonly AuditLogsManager _auditLogsManager;
        /// <summary>
        /// Holds the per-entity detail rows under a header: InsertEntriesAsync bulk-inserts them
        /// and FindEntriesAsync loads those belonging to one header.
        /// </summary>
        private readonly AuditLogEntitiesManager _auditLogEntitiesManager;
        /// <summary>
        /// Turns the filtered entity rows into AuditLogEntityDto objects at the end of
        /// FindEntriesAsync.
        /// </summary>
        private readonly AuditDetailsComponentMapper _auditDetailsComponentMapper;
        /// <summary>
        /// Resolves the session's folder id to a folder object for GetFolderContext.
        /// </summary>
        private readonly IOrganizationUnitCache _organizationUnitCache;
        /// <summary>
        /// Read on every FindAllAsync call, so a change to the Enabled flag takes effect on the
        /// next query without rebuilding this store.
        /// </summary>
        private readonly IOptions<MaintenanceModeOptions> _maintenanceModeOptions;

        public AuditDatabaseStore(
            AuditLogsManager auditLogsManager,
            AuditLogEntitiesManager auditLogEntitiesManager,
            AuditDetailsComponentMapper auditDetailsComponentMapper,
            IOrganizationUnitCache organizationUnitCache,
            IOptions<MaintenanceModeOptions> maintenanceModeOptions)
        {
            _auditLogsManager = auditLogsManager;
            _auditLogEntitiesManager = auditLogEntitiesManager;
            _auditDetailsComponentMapper = auditDetailsComponentMapper;
            _organizationUnitCache = organizationUnitCache;
            _maintenanceModeOptions = maintenanceModeOptions;
        }

        /// <summary>
        /// Builds one sentence in two passes. The component switch either returns a finished
        /// message or picks a component format. The action switch then either returns a finished
        /// message or picks an action phrase. The last step fills {0} with the user, {1} with the
        /// action phrase and {2} with the display name. Example: a Queue record with Action Delete
        /// picks Audit_Queues and Audit_UserDeleted, giving string.Format(Audit_Queues, UserName,
        /// Audit_UserDeleted, DisplayName).
        /// </summary>
        public static string GetOperationText(AuditLogDto item)
        {
            // Only JsonReaderException is caught and logged. Other exceptions raised by helpers
            // propagate to the caller, such as GetTenantMoveMessage's ArgumentException and
            // GetBlobFileMessage's ArgumentOutOfRangeException.
            try
            {
                // Stays empty for components with no case here, and for cases that pick nothing,
                // such as Monitoring with an action other than MonitoringAcknowledge. The method
                // then returns an empty string unless the action switch returns a message
                // directly.
                string componentResourceString = string.Empty;
                switch (item.Component)
                {
                    case AuditComponent.Asset:
                        componentResourceString = Resource.Audit_Assets;
                        break;
                    case AuditComponent.Comment:
                        componentResourceString = Resource.Audit_Comments;
                        break;
                    case AuditComponent.CredentialStore:
                        // The method name separates setting a default store for a resource type
                        // from ordinary credential store changes; both then take their action
                        // phrase from the action switch.
                        if (item.MethodName == "SetDefaultStoreForResourceType")
                        {
                            componentResourceString = Resource.Audit_DefaultCredentialStores;
                        }
                        else
                        {
                            componentResourceString = Resource.Audit_CredentialStores;
                        }
                        break;
                    case AuditComponent.DataRetentionPolicy:
                        componentResourceString = Resource.Audit_DataRetentionPolicies;
                        break;
                    case AuditComponent.Environment:
                        componentResourceString = Resource.Audit_Environments;
                        break;
                    case AuditComponent.Job:
                        componentResourceString = Resource.Audit_Jobs;
                        break;
                    case AuditComponent.Package:
                        {
                            // Package uploads try a feed-specific message first. A null from
                            // GetUploadPackageMessage means no PackageKey entity or an
                            // unrecognized feed purpose. In that case the text falls back to
                            // Audit_Packages with the Upload phrase chosen below.
                            if (item.Action == AuditAction.Upload)
                            {
                                var uploadPackageMessage = GetUploadPackageMessage(item);
                                if (uploadPackageMessage != null)
                                {
                                    return uploadPackageMessage;
                                }
                            }
                            componentResourceString = Resource.Audit_Packages;
                            break;
                        }
                    case AuditComponent.Library:
                        componentResourceString = Resource.Audit_Libraries;
                        break;
                    case AuditComponent.Process:
                        componentResourceString = Resource.Audit_Processes;
                        break;
                    case AuditComponent.Queue:
                        componentResourceString = Resource.Audit_Queues;
                        break;
                    case AuditComponent.Robot:
                        componentResourceString = Resource.Audit_Robots;
                        break;
                    case AuditComponent.Machine:
                        componentResourceString = Resource.Audit_Machines;
                        break;
                    case AuditComponent.Role:
                        componentResourceString = Resource.Audit_Roles;
                        break;
                    case AuditComponent.Schedule:
                        componentResourceString = Resource.Audit_Schedules;
                        break;
                    case AuditComponent.Settings:
                        // The three checks run in order: a service-name suffix compared
                        // case-insensitively, then the method name, then the first entity's name.
                        // The null-conditional makes an empty Entities list fall through to the
                        // plain settings wording.
                        if (item.ServiceName.EndsWith(".CalendarsController", StringComparison.InvariantCultureIgnoreCase))
                        {
                            componentResourceString = Resource.Audit_NonWorkingDays;
                        }
                        else if (item.MethodName == "SetCalendar")
                        {
                            componentResourceString = Resource.Audit_NonWorkingDays;
                        }
                        else if (item.Entities.FirstOrDefault()?.EntityName == "UiMessageTemplate")
                        {
                            componentResourceString = Resource.Audit_MessageTemplate;
                        }
                        else
                        {
                            componentResourceString = Resource.Audit_Settings;
                        }
                        break;
                    case AuditComponent.OrganizationUnit:
                        componentResourceString = Resource.Audit_OrganizationUnit;
                        break;
                    case AuditComponent.User:
                        // Bulk enabling of personal workspaces returns a finished count message
                        // and skips the action switch; every other user operation gets the generic
                        // users wording.
                        if (item.MethodName == "BulkEnablePersonalWorkspaces")
                        {
                            return GetEnablePersonalWorkspacesMessage(item);
                        }
                        componentResourceString = Resource.Audit_Users;
                        break;
                    case AuditComponent.License:
                        {
                            // With a display name, Upload, Delete and Toggle return finished
                            // allocate, remove or toggle messages. Any other action uses the
                            // tenant-name variant, completed at the end. Without a display name
                            // the plain license wording is used.
                            if (!String.IsNullOrEmpty(item.DisplayName))
                            {
                                if (item.Action == AuditAction.Upload)
                                {
                                    return string.Format(Resource.Audit_License_Allocate, item.UserName, item.DisplayName);
                                }
                                else if (item.Action == AuditAction.Delete)
                                {
                                    return string.Format(Resource.Audit_License_Remove, item.UserName, item.DisplayName);
                                }
                                else if (item.Action == AuditAction.Toggle)
                                {
                                    // The argument order differs from the shared format: display
                                    // name first, then the enabled or disabled sentence built from
                                    // Parameters, then the user name.
                                    return string.Format(Resource.Audit_Machine_Licensing_Toggle, item.DisplayName, GetToggleMachineMessage(item), item.UserName);
                                }
                                componentResourceString = Resource.Audit_License_WithTenantName;
                            }
                            else
                            {
                                componentResourceString = Resource.Audit_License;
                            }
                            break;
                        }
                    case AuditComponent.Tenant:
                        componentResourceString = Resource.Audit_Tenant;
                        break;

                    case AuditComponent.Webhooks:
                        componentResourceString = Resource.Audit_Webhooks;
                        break;

                    case AuditComponent.ExecutionMedia:
                        componentResourceString = Resource.Audit_ExecutionMedia;
                        break;
                    case AuditComponent.Monitoring:
                        // Only acknowledgements produce monitoring text; other monitoring actions
                        // leave the component string empty.
                        if (item.Action == AuditAction.MonitoringAcknowledge)
                        {
                            componentResourceString = Resource.Audit_MonitoringAcknowledge;
                        }

                        break;
                    case AuditComponent.TaskCatalog:
                        componentResourceString = Resource.Audit_TaskCatalogs;
                        break;

                    case AuditComponent.Task:
                        // Task messages are built only when the first entity is a UiTask. Assign
                        // and Unassign list every entity id, while Update and Save use the single
                        // item EntityId. Create passes the action value itself as {1}. Any other
                        // action, or a first entity of another type, breaks out with an empty
                        // component string.
                        if (item.Entities.FirstOrDefault()?.EntityName == "UiTask")
                        {
                            // Joins every entity id with a comma and space, so ids 5, 7 and 9
                            // become "5, 7, 9". Aggregate without a seed needs at least one
                            // element, which the non-null FirstOrDefault check above guarantees.
                            var joinedIds = item.Entities.Select(entity => entity.EntityId.ToString())
                                .Aggregate((id1, id2) => $"{id1}, {id2}"); ;

                            switch (item.Action)
                            {
                                case AuditAction.Assign:
                                    return string.Format(
                                        CultureInfo.InvariantCulture,
                                        Resource.Audit_Task_Assign,
                                        item.UserName,
                                        joinedIds);
                                case AuditAction.Update:
                                    return string.Format(
                                        CultureInfo.InvariantCulture,
                                        Resource.Audit_Task_Complete,
                                        item.UserName,
                                        item.EntityId);
                                case AuditAction.Save:
                                    return string.Format(
                                        CultureInfo.InvariantCulture,
                                        Resource.Audit_Task_Save,
                                        item.UserName,
                                        item.EntityId);
                                case AuditAction.Unassign:
                                    return string.Format(
                                        CultureInfo.InvariantCulture,
                                        Resource.Audit_Task_Unassign,
                                        item.UserName,
                                        joinedIds);
                                case AuditAction.Create:
                                    return string.Format(
                                        CultureInfo.InvariantCulture,
                                        Resource.Audit_Tasks,
                                        item.UserName,
                                        item.Action,
                                        item.DisplayName,
                                        item.EntityId);
                            }
                        }
                        break;
                    case AuditComponent.Maintenance:
                        // Maintenance records never reach the action switch; the whole sentence
                        // comes from GetMaintenanceMessage.
                        return GetMaintenanceMessage(item);

                    case AuditComponent.Folder:
                        // For Associate, the method name picks the message, and any other method
                        // name is treated as associating users with an organization unit.
                        switch (item.Action)
                        {
                            case AuditAction.Associate:
                                return item.MethodName switch
                                {
                                    "AssignUsers" => GetAssociateUserFolderRolesMessage(item),
                                    "RemoveUserFromFolder" => GetRemoveUserFromFolderMessage(item),
                                    "AssignMachines" => GetAssociateMachinesToFoldersMessage(item),
                                    _ => GetAssociateUserToOrgUnitMessage(item),
                                };
                            // The when guard makes only this method special; every other Unassign
                            // reaches the default branch and uses the generic folders wording.
                            case AuditAction.Unassign when item.MethodName == "RemoveMachinesFromFolder":
                                return GetRemoveMachinesFromFoldersMessage(item);
                            case AuditAction.FolderMoved:
                                return GetMoveFolderMessage(item);
                            case AuditAction.Delete:
                                return GetDeleteFolderMessage(item);
                            // Reuses the generic folders format, but with a fixed started-delete
                            // phrase in place of an action phrase.
                            case AuditAction.FolderRemoveUsersStarted:
                                return string.Format(
                                    CultureInfo.CurrentCulture,
                                    Resource.Audit_Folders,
                                    item.UserName,
                                    Resource.Audit_UserStartedDelete,
                                    item.DisplayName);
                            default:
                                componentResourceString = Resource.Audit_Folders;
                                break;
                        }
                        break;

                    case AuditComponent.PersonalWorkspaces:
                        // This switch has no default, so any unlisted personal workspace action
                        // leaves the component string empty and depends on the action switch.
                        switch (item.Action)
                        {
                            case AuditAction.CreatePersonalWorkspaceStartExplore:
                                return string.Format(
                                    CultureInfo.CurrentCulture,
                                    Resource.Audit_PersonalWorkspaces,
                                    item.UserName,
                                    Resource.Audit_ExploreStart,
                                    item.DisplayName);
                            case AuditAction.CreatePersonalWorkspaceStopExplore:
                                // When the stop-explore comes from the background job rather than
                                // a user request, the job format takes only the user name.
                                if (item.ServiceName == "PersonalWorkspacesStopExploreJob")
                                {
                                    return string.Format(
                                        CultureInfo.CurrentCulture,
                                        Resource.Audit_PersonalWorkspacesJob,
                                        item.UserName);
                                }
                                return string.Format(
                                    CultureInfo.CurrentCulture,
                                    Resource.Audit_PersonalWorkspaces,
                                    item.UserName,
                                    Resource.Audit_ExploreEnd,
                                    item.DisplayName);
                            case AuditAction.ConvertFolderToPersonalWorkspace:
                                return string.Format(
                                    CultureInfo.CurrentCulture,
                                    Resource.Audit_PersonalWorkspaces,
                                    item.UserName,
                                    Resource.Audit_Convert,
                                    item.DisplayName);
                            case AuditAction.Delete:
                                return GetDeleteFolderMessage(item);
                            case AuditAction.FolderRemoveUsersStarted:
                                return string.Format(
                                    CultureInfo.CurrentCulture,
                                    Resource.Audit_Folders,
                                    item.UserName,
                                    Resource.Audit_UserStartedDelete,
                                    item.DisplayName);
                        }
                        break;

                    case AuditComponent.DirectoryObjects:
                        // Each branch passes the CustomData of the first entity of the matching
                        // type to the auditor helper. When no such entity exists, the argument is
                        // null.
                        if (item.MethodName == "SynchronizePersonalWorkspace")
                        {
                            return DirectoryObjectsAuditor.GetPersonalWorkspaceSynchronizationMessage(
                                item.Entities.FirstOrDefault(x => x.EntityName == nameof(UiOrganizationUnit))?.CustomData
                            );
                        }
                        else if (item.Action == AuditAction.Create)
                        {
                            return DirectoryObjectsAuditor.GetUserProvisioningMessage(
                                item.Entities.FirstOrDefault(x => x.EntityName == nameof(UiUser))?.CustomData
                            );
                        }
                        else if (item.Action == AuditAction.Associate)
                        {
                            return DirectoryObjectsAuditor.GetUserMappingMessage(
                                item.Entities.FirstOrDefault(x => x.EntityName == nameof(UiUser))?.CustomData
                            );
                        }
                        break;

                    case AuditComponent.BucketsManagement:

                        // Create, Update and Delete use the generic buckets wording with an action
                        // phrase. Blob file actions get a dedicated message. Any other bucket
                        // action leaves the component string empty.
                        switch (item.Action)
                        {
                            case AuditAction.Create:
                            case AuditAction.Update:
                            case AuditAction.Delete:
                                componentResourceString = Resource.Audit_Buckets;
                                break;
                            case AuditAction.CreateTemporaryBlobFileAccess:
                            case AuditAction.DeleteBlobFile:
                                return GetBlobFileMessage(item);
                            default:
                                break;
                        }
                        break;

                    case AuditComponent.Tenants:
                        // Tenants is a different component from Tenant. Its text comes only from
                        // GetTenantMoveMessage, which throws for actions other than
                        // StartMaintenance and EndMaintenance.
                        return GetTenantMoveMessage(item);
                    case AuditComponent.Secret:
                        componentResourceString = Resource.Audit_Secrets;
                        break;
                }

                var actionResourceString = string.Empty;
                // Several cases here return finished messages that ignore componentResourceString.
                // The Update, Delete and Download branches instead pass the chosen component
                // string as the fallback format to their helpers.
                switch (item.Action)
                {
                    case AuditAction.Create:
                        actionResourceString = Resource.Audit_UserCreated;
                        break;
                    case AuditAction.Update:
                        // Process and Tenant updates may be bulk operations, so their helpers
                        // decide between a bulk count sentence and the ordinary component format.
                        if (item.Component == AuditComponent.Process)
                        {
                            return GetUpdateToLatestPackageVersionBulkMessage(item, componentResourceString);
                        }
                        else if (item.Component == AuditComponent.Tenant)
                        {
                            return GetSetActiveBulkMessage(item, componentResourceString);
                        }
                        else
                        {
                            actionResourceString = Resource.Audit_UserUpdated;
                        }

                        break;
                    case AuditAction.Update2FA:
                        actionResourceString = Resource.Audit_UserUpdatedFeature;
                        break;
                    case AuditAction.Delete:
                        // Machine and Robot deletions may be bulk operations and are formatted by
                        // helpers. Package deletion says versions were removed. Library deletion
                        // uses the plain removed phrase.
                        if (item.Component == AuditComponent.Machine)
                        {
                            return GetBulkDeleteMachinesMessage(item, componentResourceString);
                        }
                        else if (item.Component == AuditComponent.Package)
                        {
                            actionResourceString = Resource.Audit_UserRemovedVersions;
                        }
                        else if (item.Component == AuditComponent.Library)
                        {
                            actionResourceString = Resource.Audit_UserRemoved;
                        }
                        else if (item.Component == AuditComponent.Robot)
                        {
                            return GetBulkDeleteRobotsMessage(item, componentResourceString);
                        }
                        else
                        {
                            actionResourceString = Resource.Audit_UserDeleted;
                        }
                        break;
                    case AuditAction.Start:
                        {
                            // A start request whose Parameters hold a recognized start strategy
                            // gets a strategy-specific sentence. Otherwise the generic started
                            // phrase is used with the component format.
                            if (TryGetStartJobMessage(item, out var startJobMessage))
                            {
                                return startJobMessage;
                            }

                            actionResourceString = Resource.Audit_UserStarted;
                            break;
                        }
                    case AuditAction.Stop:
                        {
                            // Stop always returns here, reusing actionResourceString for the stop
                            // or kill phrase. Example: stopJobsParameters with jobIds [1, 2, 3]
                            // and a strategy other than SoftStop gives jobsCount 3 and the killed
                            // phrase.
                            actionResourceString = GetStopJobMessage(item, out int jobsCount);
                            return string.Format(Resource.Audit_StopJobs, item.UserName, actionResourceString, jobsCount);
                        }
                    case AuditAction.ResumeJob:
                        return string.Format(Resource.Audit_ResumeJob, item.UserName);
                    case AuditAction.Associate:
                        actionResourceString = GetAssociateMessage(item);
                        break;
                    case AuditAction.ChangeStatus:
                        actionResourceString = GetChangeStatusMessage(item);
                        break;
                    // Import also overrides the component string, so the final format uses the
                    // trimmed users wording whatever the record's component was.
                    case AuditAction.Import:
                        actionResourceString = Resource.Audit_UserImportedUsers;
                        componentResourceString = Resource.Audit_Users_Trimmed;
                        break;
                    case AuditAction.Upload:
                        actionResourceString = Resource.Audit_UserUploaded;
                        break;
                    case AuditAction.ChangePassword:
                        actionResourceString = Resource.Audit_UserChangedPassword;
                        break;
                    case AuditAction.RegisterTenant:
                        return string.Format(Resource.Audit_RegisteredTenant, item.DisplayName);
                    case AuditAction.Toggle:
                        actionResourceString = GetToggleMessage(item);
                        break;
                    case AuditAction.ResetPassword:
                        actionResourceString = Resource.Audit_UserResetPassword;
                        break;
                    case AuditAction.Download:
                        // Download passes the component string as the format, whose {1} and {2}
                        // are filled with a name and release name read from the first entity.
                        return GetDownloadExecutionMediaMessage(item, componentResourceString);
                    case AuditAction.ResetPasswordAttempt:
                        return string.Format(Resource.Audit_UserPasswordResetAttempt, item.UserName);
                    case AuditAction.ActivateProcess:
                        actionResourceString = Resource.Audit_ProcessActivated;
                        break;
                    case AuditAction.DeactivateProcess:
                        actionResourceString = Resource.Audit_ProcessDeactivated;
                        break;
                    case AuditAction.BulkUpload:
                        return GetBulkUploadMessage(item);
                    case AuditAction.ApplySettingsTemplate:
                        actionResourceString = Resource.Audit_Set;
                        break;
                }

                // if the mapping is right the component resource string is always accompanied by the
                // action resource string
                if (!string.IsNullOrEmpty(componentResourceString))
                {
                    // When the action matched no case, actionResourceString is still empty, so {1}
                    // prints as nothing.
                    return string.Format(componentResourceString, item.UserName, actionResourceString, item.DisplayName);
                }
            }
            catch (JsonReaderException e)
            {
                LogHelper.LogException(e);
            }

            // Reached when no component string was chosen or after a JSON reader error was logged.
            return string.Empty;
        }

        /// <summary>
        /// Converts the auditor info to an entity and inserts it, returning the new id. Callers
        /// pass that id to InsertEntriesAsync as infoId so the detail rows attach to this header.
        /// </summary>
        public long InsertInfo(AuditorInfo auditInfo)
        {
            var auditLog = UiAuditLog.CreateFromAuditorInfo(auditInfo);
            // Setting the unit of work tenant to the record's own tenant makes the insert use that
            // tenant instead of the session's; the using block ends the override after the insert.
            using (CurrentUnitOfWork.SetTenantId(auditLog.TenantId))
            {
                return _auditLogsManager.InsertAndGetId(auditLog);
            }
        }

        /// <summary>
        /// An empty batch returns with no database work. Entries without a TenantId take the
        /// session's tenant. The whole batch is inserted under the tenant of the first resulting
        /// row.
        /// </summary>
        public async Task InsertEntriesAsync(IEnumerable<AuditorEntry> entries, long infoId)
        {
            if (!entries.Any())
            {
                return;
            }
            int? fallbackTenantId = AbpSession.TenantId;
            // Example: session tenant 4 and entries with TenantId 7 and null give rows with
            // tenants 7 and 4, and the unit of work is then set to tenant 7.
            var values = entries.Select(x => UiAuditLogEntity.CreateFromAuditorEntry(x, infoId, x.TenantId ?? fallbackTenantId)).ToArray();
            using (CurrentUnitOfWork.SetTenantId(values[0].TenantId))
            {
                await _auditLogEntitiesManager.BulkInsertAsync(values);
            }
        }

        /// <summary>
        /// Builds a fresh entity from the auditor info and passes it to Update under that entity's
        /// tenant, in the same way InsertInfo scopes its insert.
        /// </summary>
        public void UpdateInfo(AuditorInfo auditInfo)
        {
            var updatedAuditInfo = UiAuditLog.CreateFromAuditorInfo(auditInfo);
            using (CurrentUnitOfWork.SetTenantId(updatedAuditInfo.TenantId))
            {
                _auditLogsManager.Update(updatedAuditInfo);
            }
        }

        /// <summary>
        /// Both filters are disabled for the whole query, so soft-deleted rows and rows of any
        /// tenant are readable, and the visibility rules below replace the tenant filter. A tenant
        /// session sees its own non-global rows plus global rows created after the tenant existed.
        /// A host session sees global rows, tenantless rows and maintenance rows.
        /// </summary>
        public async Task<QueryResult<AuditLogDto>> FindAllAsync(IQueryOptions<AuditLogDto, long> queryOptions)
        {
            using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete, AbpDataFilters.MayHaveTenant))
            {
                var logs = _auditLogsManager.FindAll();

                if (Session.TenantId != null)
                {
                    // The tenant's CreationTime bounds the global rows. Example: for a tenant
                    // created at 10:00, a global entry from 09:00 is hidden and one from 11:00 is
                    // shown.
                    var tenant = await TenantManager.GetByIdAsync((int)Session.TenantId);

                    logs = logs.Where(log =>
                        ((!log.IsGlobal && log.TenantId == tenant.Id)
                            || (log.IsGlobal && log.ExecutionTime > tenant.CreationTime)));
                }
                else
                {
                    logs = logs.Where(log =>
                        (log.IsGlobal || log.TenantId == null || log.Component == AuditComponent.Maintenance));
                }

                // The mapping is applied inside the query, and the expand properties requested by
                // the query options decide which navigation data the projection includes.
                var query = logs.ProjectTo<AuditLogDto>(Mapper, null, queryOptions.GetExpandProperties());

                // Filter out the entries of Maintenance type when the maintenance mode is disabled
                if (!this._maintenanceModeOptions.Value.Enabled)
                {
                    // Maintenance rows stay visible to host sessions through the filter above only
                    // while maintenance mode is enabled.
                    query = query.Where(x => x.Component != AuditComponent.Maintenance);
                }

                // Count and page both come from the same filtered query through the query options.
                var count = await queryOptions.GetCountAsync(query);
                var results = await queryOptions.GetListAsync(query);

                // These steps run in memory on each returned DTO. ExecutionTime is normalized
                // through the Abp Clock, and OperationText is computed here rather than stored.
                results.ForEach(audit =>
                {
                    audit.ExecutionTime = Clock.Normalize(audit.ExecutionTime);
                    audit.OperationText = GetOperationText(audit);
                });

                return new QueryResult<AuditLogDto>(results, count);
            }
        }

        public async Task<QueryResult<AuditLogEntityDto>> FindEntriesAsync(long auditLogId)
        {
            // The using declaration keeps soft-deleted rows visible until the method returns, so
            // entries of a deleted header can still be read.
            using var disableSoftDelete = UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete);
            var auditLog = await _auditLogsManager.FindByIdAsync(auditLogId);
            var logEntities = await _auditLogEntitiesManager.FindAll(auditLog).ToListAsync();

            // A host session has a null TenantId and so matches entities with a null tenant.
            // Maintenance entries pass for any session. Rows are ordered by Id before mapping.
            var filteredEntities = logEntities
                .Where(x => x.TenantId == Session.TenantId || x.AuditLog.Component == AuditComponent.Maintenance)
                .OrderBy(x => x.Id);

            var entities = await this._auditDetailsComponentMapper.Map(filteredEntities);

            return new QueryResult<AuditLogEntityDto>(entities);
        }

        /// <summary>
        /// Hands query options, writer, logger, mapper and unit of work manager to a
        /// DatabaseExportBuilder over the audit header rows and returns its export task.
        /// Cancellation is passed through.
        /// </summary>
        public Task Export(IExportWriter<AuditLogDto> exportWriter, IQueryOptions<AuditLogDto, long> queryOptions,
            Stream stream, CancellationToken cancellationToken)
        {
            var exportBuilder =
                new DatabaseExportBuilder<UiAuditLog, AuditLogDto>(
                    _auditLogsManager,
                    queryOptions,
                    exportWriter,
                    Logger,
                    Mapper,
                    UnitOfWorkManager,
                    true,
                    true);

            return exportBuilder.ExportAsync(stream, cancellationToken);
        }

        /// <summary>
        /// Returns the fully qualified name of the session's current folder. The result is null
        /// when the session has no folder or the cache returns nothing.
        /// </summary>
        public async Task<string> GetFolderContext()
        {
            var ou = Session.OrganizationUnitId is long organizationUnitId ? await _organizationUnitCache.GetAsync(organizationUnitId) : null;
            return ou?.FullyQualifiedName;
        }

        /// <summary>
        /// Reads Name and ReleaseName from the first entity's CustomData and fills the given
        /// component format with user, name and release name.
        /// </summary>
        private static String GetDownloadExecutionMediaMessage(AuditLogDto item, String format)
        {
            var auditLogEntityDto = item.Entities.FirstOrDefault();
            var robotResponse = JsonConvert.DeserializeAnonymousType(auditLogEntityDto.CustomData, new { Name = String.Empty, ReleaseName = String.Empty});
            return string.Format(format, item.UserName, robotResponse.Name, robotResponse.ReleaseName);
        }

        /// <summary>
        /// Reads the count and queue name from the first entity's CustomData. Example:
        /// {"NumberOfItemsAdded":"25","QueueName":"Q1"} gives Audit_BulkUpload filled with the
        /// user, "25" and "Q1".
        /// </summary>
        private static string GetBulkUploadMessage(AuditLogDto item)
        {
            var customData = new { NumberOfItemsAdded = string.Empty, QueueName = string.Empty };
            var auditLogEntityDto = item.Entities.FirstOrDefault();
            var anonymous = JsonConvert.DeserializeAnonymousType(auditLogEntityDto.CustomData, customData);
            return string.Format(Resource.Audit_BulkUpload, item.UserName, anonymous.NumberOfItemsAdded, anonymous.QueueName);
        }

        /// <summary>
        /// For DeleteBulk the count is the length of machineIds in Parameters:
        /// {"machinesDeleteBulk":{"machineIds":[3,8]}} gives 2, and a missing object or array gives
        /// 0 through the null chain. Any other method uses the component format with the display
        /// name.
        /// </summary>
        private static String GetBulkDeleteMachinesMessage(AuditLogDto item, String format)
        {
            if (item.MethodName == "DeleteBulk")
            {
                var machinesData = new { machinesDeleteBulk = new { machineIds = new long[] { } } };
                var machinesToDelete = JsonConvert.DeserializeAnonymousType(item.Parameters, machinesData)?.machinesDeleteBulk?.machineIds?.Length ?? 0;
                return string.Format(Resource.Audit_BulkDeleteMachines, item.UserName, Resource.Audit_UserDeleted, machinesToDelete);
            }
            else
            {
                return string.Format(format, item.UserName, Resource.Audit_UserDeleted, item.DisplayName);
            }
        }

        /// <summary>
        /// Picks the associate phrase by component; components without their own wording get the
        /// generic associated phrase.
        /// </summary>
        private static String GetAssociateMessage(AuditLogDto item)
        {
            switch (item.Component)
            {
                case AuditComponent.Environment:
                    return Resource.Audit_UserAssociatedRobot;
                case AuditComponent.User:
                    return Resource.Audit_UserAssociatedUsers;
                case AuditComponent.Role:
                    return Resource.Audit_UserAssociatedUserRoles;
                case AuditComponent.OrganizationUnit:
                    return Resource.Audit_UserAssociatedOrganizationUnits;
            }

            return Resource.Audit_UserAssociated;
        }

        /// <summary>
        /// Mirrors the machine helper. For DeleteBulk the count is the length of robotIds in
        /// Parameters, or 0 when absent. Any other method uses the component format.
        /// </summary>
        private static String GetBulkDeleteRobotsMessage(AuditLogDto item, String format)
        {
            if (item.MethodName == "DeleteBulk")
            {
                var robotsData = new { robotsDeleteBulk = new { robotIds = new long[] { } } };
                var robotsToDelete = JsonConvert.DeserializeAnonymousType(item.Parameters, robotsData)?.robotsDeleteBulk?.robotIds?.Length ?? 0;
                return string.Format(Resource.Audit_BulkDeleteRobots, item.UserName, Resource.Audit_UserDeleted, robotsToDelete);
            }
            else
            {
                return string.Format(format, item.UserName, Resource.Audit_UserDeleted, item.DisplayName);
            }
        }

        /// <summary>
        /// For the bulk method the count is the number of UiReleaseVersion entities, so three such
        /// entities give 3. Single updates use the component format with the display name.
        /// </summary>
        private static String GetUpdateToLatestPackageVersionBulkMessage(AuditLogDto item, String format)
        {
            if (item.MethodName == "UpdateToLatestPackageVersionBulk")
            {
                var numberOfPackages = item.Entities.Count(e => e.EntityName == "UiReleaseVersion");
                return string.Format(Resource.Audit_UpdateToLatestPackageVersionBulk, item.UserName, Resource.Audit_UserUpdated, numberOfPackages);
            }
            else
            {
                return string.Format(format, item.UserName, Resource.Audit_UserUpdated, item.DisplayName);
            }
        }

        /// <summary>
        /// Bulk wording is used only when Parameters lists more than one tenant id, and that format
        /// takes just the user and the updated phrase. One id, or none, uses the component format
        /// with the display name.
        /// </summary>
        private static String GetSetActiveBulkMessage(AuditLogDto item, String format)
        {
            var data = new { setActiveParameters = new { tenantIds = new List<int?>(), isActive = false } };
            var deserializedMethodParameters = JsonConvert.DeserializeAnonymousType(item.Parameters, data);

            if (deserializedMethodParameters?.setActiveParameters?.tenantIds != null && deserializedMethodParameters.setActiveParameters.tenantIds.Count > 1)
            {
                return string.Format(Resource.Audit_TenantBulk, item.UserName, Resource.Audit_UserUpdated);
            }

            return string.Format(format, item.UserName, Resource.Audit_UserUpdated, item.DisplayName);
        }

        /// <summary>
        /// Parses toggleMachineLicenseParameters from Parameters. The integer robotType is cast to
        /// RobotType and printed by its enum name in the enabled or disabled sentence. Null
        /// deserialization yields an empty string.
        /// </summary>
        private static String GetToggleMachineMessage(AuditLogDto item)
        {
            var data = new { toggleMachineLicenseParameters = new { LicenseRequirement = string.Empty, robotType = 2, enabled = true } };
            var deserializedMethodParameters = JsonConvert.DeserializeAnonymousType(item.Parameters, data);

            if (deserializedMethodParameters != null)
            {
                var parameter = deserializedMethodParameters.toggleMachineLicenseParameters;
                return parameter.enabled
                    ? string.Format(Resource.Audit_MachineEnabledLicensingForType, ((RobotType)parameter.robotType).ToString())
                    : string.Format(Resource.Audit_MachineDisabledLicensingForType, ((RobotType)parameter.robotType).ToString());
            }

            return string.Empty;
        }

        /// <summary>
        /// When toggleRoleParameters is present, toggle false gives the dissociate phrase and true
        /// the associated phrase; otherwise the generic toggle phrase is used. The anonymous
        /// template only sets the shape to deserialize into.
        /// </summary>
        private static String GetToggleMessage(AuditLogDto item)
        {
            var toggleRoleData = new { MethodDefinitionId = 914, toggleRoleParameters = new { roleId = string.Empty, toggle = true } };
            var deserializedMethodParameters = JsonConvert.DeserializeAnonymousType(item.Parameters, toggleRoleData);

            if (deserializedMethodParameters?.toggleRoleParameters != null)
            {
                if (!deserializedMethodParameters.toggleRoleParameters.toggle)
                {
                    return Resource.Audit_UserToggleRoleDissociate;
                }
                else
                {
                    return Resource.Audit_UserToggleRoleAssociated;
                }
            }

            return Resource.Audit_UserToggle;
        }

        /// <summary>
        /// Tries the single-job shape first. If stopJobParameters exists, the count is 1. Otherwise
        /// Parameters is parsed again as the multi-job shape and the count is the jobIds length. A
        /// SoftStop strategy gives the stopped phrase and any other strategy gives the killed
        /// phrase.
        /// </summary>
        private static String GetStopJobMessage(AuditLogDto item, out Int32 jobsCount)
        {
            var intJobs = new { jobId = 0, stopJobParameters = new { strategy = StopStrategy.SoftStop } };
            var deserializedParameters = JsonConvert.DeserializeAnonymousType(item.Parameters, intJobs);

            if (deserializedParameters.stopJobParameters != null)
            {
                jobsCount = 1;
                return deserializedParameters.stopJobParameters.strategy == StopStrategy.SoftStop ? Resource.Audit_UserStopped : Resource.Audit_UserKilled;
            }

            var method = new { stopJobsParameters = new { jobIds = new long[] { }, strategy = StopStrategy.SoftStop } };
            var deserializedMethodParameters = JsonConvert.DeserializeAnonymousType(item.Parameters, method);
            jobsCount = deserializedMethodParameters.stopJobsParameters.jobIds.Length;
            return deserializedMethodParameters.stopJobsParameters.strategy == StopStrategy.SoftStop ? Resource.Audit_UserStopped : Resource.Audit_UserKilled;
        }

        /// <summary>
        /// Schedule records read setEnabledParameters.enabled and user records read
        /// setUserActiveParameters.active. The bool goes through ToString and TryParse and comes
        /// back as the same value. Other components, or a logged JSON reader error, fall back to
        /// the generic changed-status phrase.
        /// </summary>
        private static String GetChangeStatusMessage(AuditLogDto item)
        {
            try
            {
                switch (item.Component)
                {
                    case AuditComponent.Schedule:
                        {
                            var setEnabled = new { setEnabledParameters = new { enabled = false } };
                            var deserializedMethodParameters = JsonConvert.DeserializeAnonymousType(item.Parameters, setEnabled);
                            bool.TryParse(deserializedMethodParameters.setEnabledParameters.enabled.ToString(), out bool enabled);
                            return enabled ? Resource.Audit_UserEnabled : Resource.Audit_UserDisabled;
                        }
                    case AuditComponent.User:
                        {
                            var setUserActive = new { setUserActiveParameters = new { active = false } };
                            var deserializedMethodParameters = JsonConvert.DeserializeAnonymousType(item.Parameters, setUserActive);
                            bool.TryParse(deserializedMethodParameters.setUserActiveParameters.active.ToString(), out bool active);
                            return active ? Resource.Audit_UserSetActive : Resource.Audit_UserSetDeactivated;
                        }
                }
            }
            catch (JsonReaderException e)
            {
                LogHelper.LogException(e);
            }

            return Resource.Audit_UserChangedStatus;
        }

        /// <summary>
        /// Only the user name is formatted; which users or folders were assigned is not part of the
        /// message.
        /// </summary>
        private static string GetAssociateUserFolderRolesMessage(AuditLogDto item)
        {
            return string.Format(CultureInfo.CurrentCulture, Resource.Audit_Folders_AssociateUsersToFolders, item.UserName);
        }

        /// <summary>
        /// Fills the remove-user format with the acting user and the record's display name.
        /// </summary>
        private static string GetRemoveUserFromFolderMessage(AuditLogDto item)
        {
            return string.Format(CultureInfo.CurrentCulture, Resource.Audit_Folders_RemoveUserFromFolder, item.UserName, item.DisplayName);
        }

        /// <summary>
        /// Fills the machine association format with the acting user and the record's display name.
        /// </summary>
        private static string GetAssociateMachinesToFoldersMessage(AuditLogDto item)
        {
            return string.Format(CultureInfo.CurrentCulture, Resource.Audit_Folders_AssociateMachines, item.UserName, item.DisplayName);
        }

        /// <summary>
        /// Fills the machine removal format with the acting user and the record's display name.
        /// </summary>
        private static string GetRemoveMachinesFromFoldersMessage(AuditLogDto item)
        {
            return string.Format(CultureInfo.CurrentCulture, Resource.Audit_Folders_RemoveMachineAssociation, item.UserName, item.DisplayName);
        }

        /// <summary>
        /// Default for folder Associate records whose method name matches none of the specific
        /// cases.
        /// </summary>
        private static string GetAssociateUserToOrgUnitMessage(AuditLogDto item)
        {
            return string.Format(CultureInfo.CurrentCulture, Resource.Audit_Folders_AssociateUsers, item.UserName, item.DisplayName);
        }

        /// <summary>
        /// Reads PreviousPath and CurrentPath from the FolderMoved entity. The old and new parents
        /// frame the message, and the moved folder appears as its path relative to the new parent.
        /// A null parent, meaning the folder sat at or moved to the top level, is shown with the
        /// first-level label.
        /// </summary>
        private static string GetMoveFolderMessage(AuditLogDto item)
        {
            var customData = new { PreviousPath = String.Empty, CurrentPath = String.Empty };
            var folderMovedAudit = JsonConvert.DeserializeAnonymousType(item.Entities.FirstOrDefault(x => x.Action == AuditAction.FolderMoved).CustomData, customData);

            //Extract parent folder and relative path
            var oldFolderParent = UiOrganizationUnit.GetParentPath(folderMovedAudit.PreviousPath);
            var newFolderParent = UiOrganizationUnit.GetParentPath(folderMovedAudit.CurrentPath);
            var movedFolderRelativePath = UiOrganizationUnit.GetRelativePath(folderMovedAudit.CurrentPath, newFolderParent);

            return string.Format(CultureInfo.CurrentCulture,
                                 Resource.Audit_Folders_Move,
                                 item.UserName,
                                 movedFolderRelativePath,
                                 oldFolderParent ?? Resource.Audit_Folders_FirstLevel,
                                 newFolderParent ?? Resource.Audit_Folders_FirstLevel);
        }

        /// <summary>
        /// Sums every value of the name-to-count dictionary in the first entity's CustomData, so
        /// {"a":3,"b":2} gives 5. With no entities the sum is 0.
        /// </summary>
        private static string GetEnablePersonalWorkspacesMessage(AuditLogDto item)
        {
            var enablePersonalWorkspacesAudit = item.Entities.Any()
                ? JsonConvert.DeserializeObject<Dictionary<String, int>>(item.Entities.First().CustomData)
                : new Dictionary<String, int>();
            int usersCount = enablePersonalWorkspacesAudit.Sum(x => x.Value);
            return String.Format(CultureInfo.CurrentCulture, Resource.Audit_EnablePersonalWorkspaces, item.UserName, usersCount);
        }

        /// <summary>
        /// A Delete entity whose CustomData has an ErrorCode produces the failed-delete sentence,
        /// with the error's reason text and the action value as {1}. Without an error code the
        /// ordinary deleted wording is used.
        /// </summary>
        private static string GetDeleteFolderMessage(AuditLogDto item)
        {
            string GetDeleteErrorMessageResource(ErrorCode errorCode)
            {
                // Maps the error codes known to folder deletion to reason texts; any other code
                // throws ArgumentException, which GetOperationText does not catch.
                return errorCode switch
                {
                    ErrorCode.ProcessSchedulesFoundInFolder => Resource.Audit_FolderDeleteCannotDisableTriggers,
                    ErrorCode.JobsFoundInFolder => Resource.Audit_FolderDeleteCannotStopJobs,
                    ErrorCode.LingeringRuntimesFoundInFolder => Resource.Audit_FolderDeleteStillRunningJobs,
                    ErrorCode.FolderHasChildren => Resource.Audit_FolderDeleteCannotDeleteEntities,
                    ErrorCode.ExistingActivePWUsersAssociatedToFolder => Resource.Audit_CannotCreateNewPersonalWorkspace,
                    ErrorCode.CannotUnassignPersonalWorkspaceMachinesFromPersonalWorkspace => Resource.CannotUnassignPersonalWorkspaceMachineFromPersonalWorkspace,
                    _ => throw new ArgumentException($"{errorCode} is invalid", nameof(errorCode))
                };
            }

            var customData = new { ErrorCode = (ErrorCode?)null };
            var folderMovedAudit = JsonConvert.DeserializeAnonymousType(item.Entities.First(x => x.Action == AuditAction.Delete).CustomData, customData);

            if (folderMovedAudit?.ErrorCode != null)
            {
                return string.Format(CultureInfo.CurrentCulture, Resource.Audit_FolderDelete, item.UserName, item.Action, item.DisplayName, GetDeleteErrorMessageResource(folderMovedAudit.ErrorCode.Value));
            }

            return string.Format(CultureInfo.CurrentCulture, Resource.Audit_Folders, item.UserName, Resource.Audit_UserDeleted, item.DisplayName);
        }

        /// <summary>
        /// Returns false whenever a strategy-specific sentence can't be made: no startInfo, an
        /// unlisted strategy, or any exception while parsing. In each of these cases the caller
        /// uses the generic started phrase.
        /// </summary>
        private static bool TryGetStartJobMessage(AuditLogDto item, out string message)
        {
            message = null;
            try
            {
                var data = new { startJobParameters = new { startInfo = new StartProcessDto() } };
                var startAuditData = JsonConvert.DeserializeAnonymousType(item.Parameters, data);
                if (startAuditData?.startJobParameters?.startInfo == null)
                {
                    return false;
                }

                switch (startAuditData.startJobParameters.startInfo.Strategy)
                {
                    // Dynamic allocation reports the requested JobsCount; Specific and All report
                    // only user and display name.
                    case StartStrategy.ModernJobsCount:
                        message = string.Format(Resource.Audit_StartJobs_DynamicAllocation, item.UserName, startAuditData.startJobParameters.startInfo.JobsCount, item.DisplayName);
                        return true;
                    case StartStrategy.Specific:
                        message = string.Format(Resource.Audit_StartJobs_SpecificRobots, item.UserName, item.DisplayName);
                        return true;
                    case StartStrategy.All:
                        message = string.Format(Resource.Audit_StartJobs_AllEnvironmentRobots, item.UserName, item.DisplayName);
                        return true;
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Picks an action phrase, with Audit_UserUpdated for actions other than start, end and
        /// download. It then reads Parameters as dynamic JSON. When a tenantId property is present,
        /// the tenant-specific format includes it; when it is missing, the lookup yields null and
        /// the general format is used.
        /// </summary>
        private static string GetMaintenanceMessage(AuditLogDto item)
        {
            string actionText;
            switch (item.Action)
            {
                case AuditAction.StartMaintenance:
                    actionText = Resource.Audit_Start;
                    break;
                case AuditAction.EndMaintenance:
                    actionText = Resource.Audit_End;
                    break;
                case AuditAction.Download:
                    actionText = Resource.Audit_Download;
                    break;
                default:
                    actionText = Resource.Audit_UserUpdated;
                    break;
            }

            dynamic deserializedParameters = JsonConvert.DeserializeObject(item.Parameters);
            dynamic tenantIdText = deserializedParameters.tenantId;
            if (tenantIdText != null)
            {
                return string.Format(Resource.Audit_Maintenance_For_Tenant, item.UserName, actionText, tenantIdText);
            }

            return string.Format(Resource.Audit_Maintenance, item.UserName, actionText);
        }

        /// <summary>
        /// StartMaintenance uses role 0 for the source-side message and role 1 for the target side,
        /// and throws for any other role. EndMaintenance picks success or failure from
        /// isSuccessful. Both include the operation id. Other actions throw ArgumentException.
        /// </summary>
        private static string GetTenantMoveMessage(AuditLogDto item)
        {
            dynamic deserializedParameters = JsonConvert.DeserializeObject(item.Parameters);

            return item.Action switch
            {
                AuditAction.StartMaintenance => (int)deserializedParameters.startTenantMoveParameters.role == 0
                    ? string.Format(Resource.Audit_TenantMove_Started_Source,
                        item.UserName,
                        deserializedParameters.startTenantMoveParameters.operationId,
                        deserializedParameters.startTenantMoveParameters.tenant.Name)
                    : ((int)deserializedParameters.startTenantMoveParameters.role == 1
                        ? string.Format(Resource.Audit_TenantMove_Started_Target,
                            item.UserName,
                            deserializedParameters.startTenantMoveParameters.operationId,
                            deserializedParameters.startTenantMoveParameters.tenant.Name)
                        : throw new ArgumentException($"Invalid argument", nameof(item))),
                AuditAction.EndMaintenance => (bool)deserializedParameters.finishTenantMoveParameters.isSuccessful
                    ? string.Format(Resource.Audit_TenantMove_Succeeded,
                        item.UserName,
                        deserializedParameters.finishTenantMoveParameters.operationId)
                    : (!(bool)deserializedParameters.finishTenantMoveParameters.isSuccessful
                        ? string.Format(Resource.Audit_TenantMove_Failed,
                            item.UserName,
                            deserializedParameters.finishTenantMoveParameters.operationId)
                        : throw new ArgumentException($"Invalid argument", nameof(item))),
                _ => throw new ArgumentException($"Invalid argument", nameof(item))
            };
        }

        /// <summary>
        /// Reads path, access mode and expiry from the first entity's CustomData. Temporary-access
        /// messages include mode, path, bucket display name and expiry. Delete messages include
        /// path and bucket name. It is reached only for these two actions; anything else throws.
        /// </summary>
        private static string GetBlobFileMessage(AuditLogDto item)
        {
            var fileModeInfo = JsonConvert.DeserializeAnonymousType(item.Entities.FirstOrDefault().CustomData,
                new
                {
                    FullPath = string.Empty,
                    BlobAccessMode = BlobAccessMode.Download,
                    ExpiryTime = DateTimeOffset.MinValue
                });

            switch (item.Action)
            {
                case AuditAction.CreateTemporaryBlobFileAccess:
                    return string.Format(Resource.Audit_Bucket_CreateSAS,
                        item.UserName,
                        fileModeInfo.BlobAccessMode,
                        fileModeInfo.FullPath,
                        item.DisplayName,
                        fileModeInfo.ExpiryTime);
                case AuditAction.DeleteBlobFile:
                    return string.Format(Resource.Audit_Bucket_DeleteBlobFile,
                        item.UserName,
                        fileModeInfo.FullPath,
                        item.DisplayName);
                default:
                    throw new ArgumentOutOfRangeException(nameof(item));
            }
        }

        /// <summary>
        /// Returns null to let the caller fall back to generic package wording. This happens when
        /// there is no PackageKey entity, the feed purpose doesn't parse as a FeedType, or the feed
        /// type is unlisted.
        /// </summary>
        private static String GetUploadPackageMessage(AuditLogDto item)
        {
            // IsExplored is written for personal workspace feeds only.
            var customData = new { FeedPurpose = String.Empty, IsExplored = (bool?)null };
            var auditLogEntityDto = item.Entities.FirstOrDefault(x => x.EntityName == "PackageKey");
            if (auditLogEntityDto == null)
            {
                return null;
            }

            var auditObject = JsonConvert.DeserializeAnonymousType(auditLogEntityDto.CustomData, customData);
            if (Enum.TryParse<FeedType>(auditObject.FeedPurpose, out var feedType))
            {
                // The guarded folder case must come before the unguarded one. With IsExplored set,
                // folder feeds get explored or plain personal workspace text; without it they get
                // folder feed text. Tenant-level feeds get tenant feed text.
                return feedType switch
                {
                    FeedType.ProcessFolder or FeedType.LibraryFolder when auditObject.IsExplored != null => auditObject.IsExplored.Value ?
                                                        String.Format(Resource.Audit_UploadPackageToExploredPersonalWorkspace, item.UserName, item.DisplayName) :
                                                        String.Format(Resource.Audit_UploadPackageToPersonalWorkspace, item.UserName, item.DisplayName),
                    FeedType.ProcessFolder or FeedType.LibraryFolder => String.Format(Resource.Audit_UploadPackageToFolderFeed, item.UserName, item.DisplayName),
                    FeedType.Processes or FeedType.Library => String.Format(Resource.Audit_UploadPackageToTenantFeed, item.UserName, item.DisplayName),
                    _ => null
                };
            }
            return null;
        }
    }
}
