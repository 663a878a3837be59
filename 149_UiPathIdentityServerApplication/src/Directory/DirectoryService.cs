using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Directory.Local;
using UiPath.IdentityServer.Application.Managers.Interfaces;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Directory
{
    /// <summary>
    /// The partition's own users (by user name, e-mail, name or surname) and groups (by name)
    /// come first; each directory connection of the partition is then asked through its adapter,
    /// set up with the connection's stored configuration. A connection whose adapter is not loaded, or
    /// that fails, is logged and skipped. Searches stop at the page size of the directory settings.
    /// </summary>
    public class DirectoryService : IDirectoryService
    {
        private readonly ApplicationDbContext _dbContext;
        private readonly IPartitionService _partitionService;
        private readonly IGroupService _groupService;
        private readonly IDirectoryAdapterManager _adapterManager;
        private readonly DirectorySettings _settings;
        private readonly ILogger<DirectoryService> _logger;

        public DirectoryService(ApplicationDbContext dbContext, IPartitionService partitionService, IGroupService groupService,
            IDirectoryAdapterManager adapterManager,
            IOptions<AppSettings> settings, ILogger<DirectoryService> logger)
        {
            _dbContext = dbContext;
            _partitionService = partitionService;
            _groupService = groupService;
            _adapterManager = adapterManager;
            _settings = settings.Value.Directory ?? new DirectorySettings();
            _logger = logger;
        }

        private string LocalSource => _settings.LocalDirectoryName;

        public async Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(Guid partitionGlobalId, string startsWith, DirectoryEntityType? entityType)
        {
            var partition = await _partitionService.GetAsync(partitionGlobalId);
            if (partition == null)
            {
                return null;
            }

            var term = startsWith ?? string.Empty;
            var pageSize = _settings.SearchResultPageSize;
            var result = new List<DirectoryEntityInfo>();

            if (entityType != DirectoryEntityType.User)
            {
                var groups = await _groupService.SearchAsync(partition.Id, term, 0, pageSize);
                result.AddRange(groups.Select(g => LocalDirectoryMappings.ToDirectoryEntityInfo(g, LocalSource)));
            }

            if (entityType != DirectoryEntityType.Group && result.Count < pageSize)
            {
                var users = await LocalUsers(partition.Id)
                    .Where(u => u.UserName.StartsWith(term) || u.Email.StartsWith(term) || u.Name.StartsWith(term) || u.Surname.StartsWith(term))
                    .OrderBy(u => u.UserName)
                    .Take(pageSize - result.Count)
                    .ToListAsync();
                result.AddRange(users.Select(u => LocalDirectoryMappings.ToDirectoryEntityInfo(u, _settings.UseEmailAsIdentityName, LocalSource)));
            }

            foreach (var adapter in await GetAdaptersAsync(partition.Id))
            {
                if (result.Count >= pageSize)
                {
                    break;
                }

                var found = await CallAdapterAsync(adapter, a => a.SearchAsync(term, entityType, pageSize - result.Count));
                if (found != null)
                {
                    result.AddRange(found.Take(pageSize - result.Count));
                }
            }

            return result;
        }

        public async Task<DirectoryEntity> ResolveAsync(Guid partitionGlobalId, string entityId, DirectoryEntityType entityType)
        {
            var partition = await _partitionService.GetAsync(partitionGlobalId);
            if (partition == null)
            {
                return null;
            }

            if (Guid.TryParse(entityId, out var id))
            {
                var local = await ResolveLocalAsync(partition.Id, entityType,
                    () => LocalUsers(partition.Id).FirstOrDefaultAsync(u => u.Id == id),
                    () => _groupService.GetAsync(partition.Id, id));
                if (local != null)
                {
                    return local;
                }
            }

            return await FirstFromAdaptersAsync(partition.Id, a => a.ResolveAsync(entityId, entityType));
        }

        public async Task<DirectoryEntity> ResolveByNameAsync(Guid partitionGlobalId, string entityName, DirectoryEntityType entityType)
        {
            var partition = await _partitionService.GetAsync(partitionGlobalId);
            if (partition == null)
            {
                return null;
            }

            var local = await ResolveLocalAsync(partition.Id, entityType,
                () => LocalUsers(partition.Id).FirstOrDefaultAsync(u => u.UserName == entityName || u.Email == entityName),
                () => _groupService.GetGroupByNameAsync(partition.Id, entityName));

            return local ?? await FirstFromAdaptersAsync(partition.Id, a => a.ResolveByNameAsync(entityName, entityType));
        }

        public async Task<IEnumerable<DirectoryGroup>> GetGroupMembershipAsync(Guid partitionGlobalId, string userId, string[] groupIds)
        {
            var partition = await _partitionService.GetAsync(partitionGlobalId);
            if (partition == null)
            {
                return null;
            }

            var wanted = groupIds ?? Array.Empty<string>();
            var result = new List<DirectoryGroup>();

            if (Guid.TryParse(userId, out var id))
            {
                var localIds = new HashSet<Guid>(wanted.Select(g => Guid.TryParse(g, out var gid) ? gid : Guid.Empty).Where(g => g != Guid.Empty));
                var memberOf = await _dbContext.UserGroups
                    .Where(ug => ug.UserId == id && localIds.Contains(ug.GroupId))
                    .Select(ug => ug.GroupId)
                    .ToListAsync();
                if (memberOf.Count > 0)
                {
                    var groups = await _groupService.GetGroupsAsync(partition.Id, new HashSet<Guid>(memberOf));
                    result.AddRange(groups.Select(g => LocalDirectoryMappings.ToDirectoryGroup(g, LocalSource)));
                }
            }

            foreach (var adapter in await GetAdaptersAsync(partition.Id))
            {
                var groups = await CallAdapterAsync(adapter, a => a.GetGroupMembershipAsync(userId, wanted));
                if (groups != null)
                {
                    result.AddRange(groups);
                }
            }

            return result;
        }

        private IQueryable<ApplicationUser> LocalUsers(int partitionId)
        {
            return _dbContext.Users.Where(u => u.MasterPartitionId == partitionId && !u.IsDeleted);
        }

        private async Task<DirectoryEntity> ResolveLocalAsync(int partitionId, DirectoryEntityType entityType,
            Func<Task<ApplicationUser>> findUser, Func<Task<Group>> findGroup)
        {
            if (entityType == DirectoryEntityType.User)
            {
                return LocalDirectoryMappings.ToDirectoryUser(await findUser(), _settings.UseEmailAsIdentityName, LocalSource);
            }

            return LocalDirectoryMappings.ToDirectoryGroup(await findGroup(), LocalSource);
        }

        private async Task<DirectoryEntity> FirstFromAdaptersAsync(int partitionId, Func<IDirectoryAdapter, Task<DirectoryEntity>> call)
        {
            foreach (var adapter in await GetAdaptersAsync(partitionId))
            {
                var entity = await CallAdapterAsync(adapter, call);
                if (entity != null)
                {
                    return entity;
                }
            }

            return null;
        }

        private async Task<IList<IDirectoryAdapterConfiguration>> GetAdaptersAsync(int partitionId)
        {
            var adapters = new List<IDirectoryAdapterConfiguration>();
            // Read from the table: the connection service masks the secrets that the adapters need.
            var connections = await _dbContext.DirectoryConnections.AsNoTracking()
                .Where(c => c.PartitionId == partitionId && !c.IsDeleted)
                .ToListAsync();
            foreach (var connection in connections)
            {
                if (!_adapterManager.TryGetDirectoryAdapter(connection.Type, out var adapter))
                {
                    _logger.LogWarning("No directory adapter {adapterType} is loaded for connection {connectionId}.", connection.Type, connection.Id);
                    continue;
                }

                try
                {
                    await adapter.InitializeAsync(connection.Configuration);
                    adapters.Add(adapter);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Directory connection {connectionId} could not be initialized.", connection.Id);
                }
            }

            return adapters;
        }

        private async Task<T> CallAdapterAsync<T>(IDirectoryAdapter adapter, Func<IDirectoryAdapter, Task<T>> call) where T : class
        {
            try
            {
                return await call(adapter);
            }
            catch (DirectoryAdapterException ex)
            {
                _logger.LogError(ex, "Directory adapter {adapter} failed.", adapter.GetAdapterInfo()?.Identifier);
                return null;
            }
        }
    }
}
