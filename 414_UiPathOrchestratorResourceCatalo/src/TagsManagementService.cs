/*
 * Forwards tag operations for the session's tenant to a remote resource catalog service through a
 * client built on each call. Every method follows the same order. First it returns empty, null or
 * nothing when no service URL template is set or the session lacks a tenant or user. Next it reads
 * the tenant from the tenant cache to get its account ID and key, then sends one request with
 * those values. Only the single-tag read inspects the response status.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Abp.MultiTenancy;
using UiPath.Orchestrator.ResourceCatalog;
using UiPath.Orchestrator.ResourceCatalog.Client;
using UiPath.Orchestrator.ResourceCatalog.Dto;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.ResourceCatalog.Services.Interfaces;
using UiPath.ResourceCatalogService.Client.Models;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Web;

namespace UiPath.Orchestrator.ResourceCatalog
{
    public class TagsManagementService : UiPathAppServiceBase, ITagsManagementService
    {
        private readonly IResourceCatalogServiceClientFactory _clientFactory;
        private readonly ITenantCache _tenantCache;
        /// <summary>
        /// Only ServiceUrlTemplate is read here; a template reported empty turns every method into
        /// an early return.
        /// </summary>
        private readonly ResourceCatalogServiceApiConfig _clientConfig;

        public TagsManagementService(IResourceCatalogServiceClientFactory clientFactory, ITenantCache tenantCache, ResourceCatalogServiceApiConfig clientConfig)
        {
            _clientFactory = clientFactory;
            _tenantCache = tenantCache;
            _clientConfig = clientConfig;
        }

        public async Task<LabelModelPaginationResult> GetListAsync(TagSearchFiltersDto filters)
        {
            // Checked before the session, so an installation without the catalog service answers
            // with an empty page instead of calling out.
            if (_clientConfig.ServiceUrlTemplate.IsNullOrEmpty())
            {
                return new LabelModelPaginationResult
                {
                    Count = 0,
                    Value = new List<LabelModel>()
                };
            }

            // Tenant and user must both be present; a session missing either gets the same empty
            // page.
            if (!AbpSession.TenantId.HasValue || !AbpSession.UserId.HasValue)
            {
                return new LabelModelPaginationResult
                {
                    Count = 0,
                    Value = new List<LabelModel>()
                };
            }

            // AccountId and Key come from the cache entry, so it must be a UiTenantCacheItem. A
            // missing entry, or one of another type, becomes null through the as cast and then a
            // NotFoundException.
            var cachedTenant = (await _tenantCache.GetAsync(AbpSession.TenantId.Value) as UiTenantCacheItem) ??
                               throw new NotFoundException(ErrorCode.ModelNotFound, "TenantDoesNotExist");

            // Filter fields are copied unchanged, so paging happens remotely: Skip 20 and Take 10
            // ask for the third page of ten. Guid.Parse throws FormatException if AccountId is not
            // a GUID string.
            var result = await _clientFactory.GetClient(new ClientInfo(cachedTenant.AccountId, cachedTenant.Key))
                .TagsGetListWithHttpMessagesAsync(cachedTenant.AccountId, new TagFilterModel
                {
                    AccountKey = Guid.Parse(cachedTenant.AccountId),
                    StartsWith = filters.StartsWith,
                    Skip = filters.Skip,
                    Take = filters.Take,
                    Offset = filters.Offset,
                    OrderByDirection = filters.OrderByDirection,
                    PageDirection = filters.PageDirection,
                    Type = filters.Type
                }, null, cachedTenant.Key);

            return result.Body;
        }

        public async Task<LabelModel> GetByKeyAsync(Guid identifier)
        {
            if (_clientConfig.ServiceUrlTemplate.IsNullOrEmpty())
            {
                // Unlike the list call, a disabled configuration or missing session gives null,
                // not an empty object, so callers must handle null.
                return null;
            }
            if (!AbpSession.TenantId.HasValue || !AbpSession.UserId.HasValue)
            {
                return null;
            }

            var cachedTenant = (await _tenantCache.GetAsync(AbpSession.TenantId.Value) as UiTenantCacheItem) ??
                               throw new NotFoundException(ErrorCode.ModelNotFound, "TenantDoesNotExist");

            var result =
                await _clientFactory.GetClient(new ClientInfo(cachedTenant.AccountId, cachedTenant.Key))
                    .TagsGetByIdentifierWithHttpMessagesAsync(identifier, cachedTenant.AccountId, null, cachedTenant.Key);

            // A remote 404 becomes the application's NotFoundException; any other status falls
            // through to returning Body.
            if (result.Response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new NotFoundException(typeof(LabelModel));
            }

            return result.Body;
        }

        public async Task<LabelModel> CreateAsync(LabelModel model)
        {
            if (_clientConfig.ServiceUrlTemplate.IsNullOrEmpty())
            {
                return null;
            }
            if (!AbpSession.TenantId.HasValue || !AbpSession.UserId.HasValue)
            {
                return null;
            }

            var cachedTenant = (await _tenantCache.GetAsync(AbpSession.TenantId.Value) as UiTenantCacheItem) ??
                               throw new NotFoundException(ErrorCode.ModelNotFound, "TenantDoesNotExist");

            var result =
                await _clientFactory.GetClient(new ClientInfo(cachedTenant.AccountId, cachedTenant.Key))
                    .TagsPostWithHttpMessagesAsync(cachedTenant.AccountId, model, null, cachedTenant.Key);

            return result.Body;
        }

        public async Task UpdateAsync(LabelModel model)
        {
            if (_clientConfig.ServiceUrlTemplate.IsNullOrEmpty())
            {
                // Returns silently, so a caller cannot tell a skipped update from a completed one.
                return;
            }
            if (!AbpSession.TenantId.HasValue || !AbpSession.UserId.HasValue)
            {
                return;
            }

            var cachedTenant = (await _tenantCache.GetAsync(AbpSession.TenantId.Value) as UiTenantCacheItem) ??
                               throw new NotFoundException(ErrorCode.ModelNotFound, "TenantDoesNotExist");

            // The response is awaited but neither its status nor its body is read, so only an
            // exception from the client signals failure.
            await _clientFactory.GetClient(new ClientInfo(cachedTenant.AccountId, cachedTenant.Key))
                    .TagsPutWithHttpMessagesAsync(cachedTenant.AccountId, model, null, cachedTenant.Key);
        }

        public async Task DeleteAsync(LabelDeleteModel model)
        {
            if (_clientConfig.ServiceUrlTemplate.IsNullOrEmpty())
            {
                return;
            }
            if (!AbpSession.TenantId.HasValue || !AbpSession.UserId.HasValue)
            {
                return;
            }

            var cachedTenant = (await _tenantCache.GetAsync(AbpSession.TenantId.Value) as UiTenantCacheItem) ??
                               throw new NotFoundException(ErrorCode.ModelNotFound, "TenantDoesNotExist");

            // The tenant is resolved first because both the client and the request need its
            // account ID and key.
            await _clientFactory.GetClient(new ClientInfo(cachedTenant.AccountId, cachedTenant.Key))
                    .TagsDeleteWithHttpMessagesAsync(cachedTenant.AccountId, model, null, cachedTenant.Key);
        }
    }
}
