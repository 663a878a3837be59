using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Runtime.Session;
using Abp.Timing;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.Provisioning;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Application.Audit
{
    /// <summary>
    /// Records directory provisioning as audit records of the directory objects, one record per
    /// event with one entity whose CustomData (JSON) the sentences are read from: a provisioned
    /// user (UserName, Groups), a user mapped to a directory user (UserName, DirectoryUserName),
    /// a synchronized personal workspace (FullyQualifiedName, UserName). No entity gives an empty
    /// sentence.
    /// </summary>
    public class DirectoryObjectsAuditor : IDirectoryObjectsAuditor, ITransientDependency
    {
        private const string SynchronizePersonalWorkspace = "SynchronizePersonalWorkspace";

        private readonly IAuditStore _auditStore;
        private readonly IAbpSession _session;

        public DirectoryObjectsAuditor(IAuditStore auditStore, IAbpSession session)
        {
            _auditStore = auditStore;
            _session = session;
        }

        public Task UserProvisionedAsync(UserDto userDto, IEnumerable<UiUser> groups) =>
            RecordAsync(AuditAction.Create, "ProvisionUser", userDto.UserName, nameof(UiUser), userDto.Id,
                new { userDto.UserName, Groups = groups.Select(g => g.UserName).ToList() });

        public Task UserMappedAsync(UserDto userDto, string localName) =>
            RecordAsync(AuditAction.Associate, "MapUser", userDto.UserName, nameof(UiUser), userDto.Id,
                new { UserName = localName, DirectoryUserName = userDto.UserName });

        public Task PersonalWorkspaceSynchronizedAsync(UserDto userDto, UiOrganizationUnit workspace) =>
            RecordAsync(AuditAction.Create, SynchronizePersonalWorkspace, workspace.FullyQualifiedName, nameof(UiOrganizationUnit), workspace.Id,
                new { workspace.FullyQualifiedName, userDto.UserName });

        public static string GetUserProvisioningMessage(string customData)
        {
            var data = Read(customData, new { UserName = string.Empty, Groups = new List<string>() });
            return data == null ? string.Empty : string.Format(Resource.Audit_DirectoryObjects_UserProvisioned, data.UserName, string.Join(", ", data.Groups ?? new List<string>()));
        }

        public static string GetUserMappingMessage(string customData)
        {
            var data = Read(customData, new { UserName = string.Empty, DirectoryUserName = string.Empty });
            return data == null ? string.Empty : string.Format(Resource.Audit_DirectoryObjects_UserMapped, data.UserName, data.DirectoryUserName);
        }

        public static string GetPersonalWorkspaceSynchronizationMessage(string customData)
        {
            var data = Read(customData, new { FullyQualifiedName = string.Empty, UserName = string.Empty });
            return data == null ? string.Empty : string.Format(Resource.Audit_DirectoryObjects_PersonalWorkspaceSynchronized, data.FullyQualifiedName, data.UserName);
        }

        private async Task RecordAsync(AuditAction action, string methodName, string displayName, string entityName, long entityId, object values)
        {
            var info = new AuditorInfo
            {
                TenantId = _session.TenantId,
                UserId = _session.UserId,
                Component = AuditComponent.DirectoryObjects,
                Action = action,
                ServiceName = nameof(DirectoryObjectsAuditor),
                MethodName = methodName,
                Parameters = "{}",
                DisplayName = displayName,
                ExecutionTime = Clock.Now,
            };
            var auditor = new Auditor(info, new AuditorConfiguration(), _auditStore);
            auditor.InsertEntry(new AuditorEntry
            {
                EntityName = entityName,
                EntityId = entityId,
                Action = action,
                Values = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(JsonConvert.SerializeObject(values)),
            });
            await auditor.CommitAsync();
        }

        private static T Read<T>(string customData, T shape) =>
            string.IsNullOrEmpty(customData) ? default : JsonConvert.DeserializeAnonymousType(customData, shape);
    }
}
