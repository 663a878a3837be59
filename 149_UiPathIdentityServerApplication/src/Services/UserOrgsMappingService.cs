/*
 * Finds the organizations a user belongs to and turns them into display records with a name,
 * global id and callback URL. Organization ids come from a database query by email and from the
 * external-login lookup. They are merged into one set and posted as a JSON array to a location
 * service, which returns the name details for each organization. The global path stores the
 * serialized result in a distributed cache keyed by provider key plus email. The cache-using path
 * reads that entry first and, on a miss, falls back to the global path, which refills it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.IdentityServer.Infrastructure;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;

namespace UiPath.IdentityServer.Application.Services
{
    public class UserOrgsMappingService : IUserOrgsMappingService
    {
        private readonly ApplicationDbContext _dbContext;
        private readonly ILogger<UserOrgsMappingService> _logger;
        private readonly HttpClient _locationServiceClient;
        private readonly IOptions<AppSettings> _appSettings;
        private readonly IDistributedCache _cache;
        /// <summary>
        /// Shared by every cache write: a sliding expiry means each read of an entry restarts its
        /// ten-minute lifetime.
        /// </summary>
        private readonly DistributedCacheEntryOptions _cacheEntryOptions;

        /// <summary>
        /// Formatted with the identity server address and an organization's global id.
        /// </summary>
        private const string OrgUrlFormat = "{0}/ExternalIdentity/Callback?partitionGlobalId={1}";
        private const string LocationServiceOrgNamesUrl = "/api/requestrouting/organization/orgNames";

        public UserOrgsMappingService(ApplicationDbContext dbContext, IDistributedCache cache, ILogger<UserOrgsMappingService> logger, HttpClient locationServiceClient, IOptions<AppSettings> appSettings)
        {
            _logger = logger;
            _dbContext = dbContext;
            _locationServiceClient = locationServiceClient;
            _appSettings = appSettings;
            _cache = cache;
            _cacheEntryOptions = new DistributedCacheEntryOptions()
                .SetSlidingExpiration(TimeSpan.FromMinutes(10));
        }

        public async Task<List<Guid>> GetUserOrgIdsByEmailAsync(string email)
        {
            // Null, empty or whitespace input returns an empty list without touching the database.
            if (string.IsNullOrWhiteSpace(email))
                return new List<Guid>();

            var normalizedEmail = email.ToUpperInvariant();
            // The ambient token is passed to ToListAsync so the query can be cancelled along with
            // the surrounding operation.
            var token = CancellationTokenProvider.Current;

            // Only active, non-deleted users who accepted their invitation count, and only when
            // their master partition is an active organization; the partition's GlobalId is
            // returned, not its database Id.
            var result = await _dbContext.Users
                .Join(
                    _dbContext.Partitions,
                    users => users.MasterPartitionId,
                    partition => partition.Id,
                    (users, partition) => new { users, partition })
                .Where(h =>
                    h.users.NormalizedEmail == normalizedEmail &&
                    h.users.IsActive &&
                    !h.users.IsDeleted &&
                    h.users.InvitationAccepted &&
                    h.partition.Status == PartitionStatus.Active &&
                    h.partition.Type == PartitionType.Organization)
                .Select(h => h.partition.GlobalId).ToListAsync(token);

            _logger.LogDebug("GetUserOrgIdsByEmail retrieved org Ids {@res}", result);

            return result;
        }

        public async Task<List<Guid>> GetUserOrgIdsByExternalKeyAsync(string loginProvider, string providerKey)
        {
            // Returns an empty list whatever the arguments, so in the merge below the email query
            // is what contributes ids.
            return new List<Guid>();
        }

        public virtual async Task<List<OrganizationInfo>> GetUserOrganizationsLocalAsync(string loginProvider, string providerKey, string email)
        {
            _logger.LogInformation("GetUserOrganizationsLocalAsync by loginProvider:{loginProvider}, providerKey:{providerKey}, email:{email}", loginProvider, providerKey, email);
            try
            {
                var organizations = await GetUserOrganizationsLocalInternalAsync(loginProvider, providerKey, email);

                return organizations;
            }
            catch (Exception e)
            {
                _logger.LogError("GetUserOrganizationsLocalAsync exception", e);
                // Rethrowing with a bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        private async Task<List<OrganizationInfo>> GetUserOrganizationsLocalInternalAsync(string loginProvider, string providerKey, string email)
        {
            var orgIds1 = await GetUserOrgIdsByEmailAsync(email);
            var orgIds2 = await GetUserOrgIdsByExternalKeyAsync(loginProvider, providerKey);
            // The HashSet drops an organization found by both lookups, so it is sent to the
            // location service once.
            var orgsIds = new HashSet<Guid>(orgIds1);
            orgsIds.UnionWith(orgIds2);

            _logger.LogInformation("Collected {count} user keys/ids {ids}, translate to names", orgsIds.Count, orgsIds);
            // Returning early avoids posting an empty array to the location service.
            if (orgsIds.Count == 0)
                return new List<OrganizationInfo>();

            return await GetOrgNamesByOrgIdsAsync(orgsIds);
        }

        /// <summary>
        /// Virtual so a subclass can replace the HTTP call. The path is relative, so the injected
        /// HttpClient needs a BaseAddress or PostAsync throws.
        /// </summary>
        protected virtual async Task<HttpResponseMessage> QueryLocationService(string body)
        {
            HttpContent content = new StringContent(body, Encoding.UTF8);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            return await _locationServiceClient.PostAsync(LocationServiceOrgNamesUrl, content);
        }

        private string CreateOrgUrl(string orgGlobalId)
        {
            // With IdentityServerAddress X and id G this yields
            // "X/ExternalIdentity/Callback?partitionGlobalId=G".
            return string.Format(OrgUrlFormat, _appSettings.Value.IdentityServerAddress, orgGlobalId);
        }

        internal async Task<List<OrganizationInfo>> GetOrgNamesByOrgIdsAsync(ICollection<Guid> orgIds)
        {
            var names = new List<OrganizationInfo>();

            // Guids serialize as a JSON array of strings.
            var orgIdsSerialized = JsonConvert.SerializeObject(orgIds);
            var result = await this.QueryLocationService(orgIdsSerialized);

            // A null response or any non-success status fails the whole call. StatusCode prints
            // empty when the response is null.
            if (result == null || !result.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Location service returns code: {result?.StatusCode}");
            }

            var responseString = await result.Content.ReadAsStringAsync();

            // The response must be a JSON object. Property names are ignored and each property
            // value is read for normalizedName, id and friendlyName. A non-object body makes Parse
            // throw here, outside the per-item handler.
            var jsonItems = JObject.Parse(responseString).Properties();
            foreach (var jsonItem in jsonItems)
            {
                // The handler is per entry: a missing normalizedName or id, or an id that is not a
                // valid Guid, logs and skips only that organization. friendlyName is optional and
                // becomes null.
                try
                {
                    var item = new OrganizationInfo
                    {
                        Name = jsonItem.Value["normalizedName"].ToString(),
                        GlobalId = new Guid(jsonItem.Value["id"].ToString()),
                        Url = CreateOrgUrl(jsonItem.Value["id"].ToString()),
                        FriendlyName = jsonItem.Value["friendlyName"]?.ToString()
                    };
                    names.Add(item);
                }
                catch (Exception e)
                {
                    _logger.LogError("Got exception while parsing org name from location service", e);
                }
            }

            return names;
        }

        /// <inheritdoc />
        public virtual async Task<List<OrganizationInfo>> GetUserOrganizationsGlobalAsync(string loginProvider, string providerKey, string email)
        {
            _logger.LogInformation("GetUserOrganizationsGlobal by loginProvider:{loginProvider}, providerKey:{providerKey}, email:{email}", loginProvider, providerKey, email);

            try
            {
                // Even an empty result is cached, as "[]", which the cache reader treats as a hit.
                var organizations = await GetUserOrganizationsLocalAsync(loginProvider, providerKey, email);

                var organizationsAsString = JsonConvert.SerializeObject(organizations);
                // The key ignores loginProvider, so two providers with the same provider key and
                // email share one entry.
                await _cache.SetStringAsync(GetCacheKey(providerKey, email), organizationsAsString, _cacheEntryOptions);

                return organizations;
            }
            catch (Exception e)
            {
                _logger.LogError("GetUserOrganizationsGlobal exception", e);
                throw;
            }
        }

        private string GetCacheKey(string providerKey, string email)
        {
            return (providerKey + email).ToUpperInvariant();
        }

        /// <summary>
        /// This uses the cache
        /// </summary>
        public async Task<List<OrganizationInfo>> GetUserOrganizationsGlobalUseCacheAsync(string loginProvider, string providerKey, string email)
        {
            _logger.LogInformation("GetUserOrganizationsGlobalUseCache by loginProvider:{loginProvider}, providerKey:{providerKey}, email:{email}", loginProvider, providerKey, email);
            var cachedOrganizations = await _cache.GetStringAsync(GetCacheKey(providerKey, email));
            // A missing entry comes back null and, like an empty string, falls through to
            // recomputation.
            if (!string.IsNullOrEmpty(cachedOrganizations))
            {
                return JsonConvert.DeserializeObject<List<OrganizationInfo>>(cachedOrganizations);
            }
            _logger.LogWarning($"Get GetUserOrganizationsGlobal fomr cache failed, call distributed queries");

            // The global path recomputes the organizations and writes them back to the cache
            // before returning.
            return await GetUserOrganizationsGlobalAsync(loginProvider, providerKey, email);
        }

    }
}
