/*
 * Resolves and authenticates the tenant for each request and serves queries and deletion for
 * tenant records. AuthenticateTenantAsync takes a tenant id from request headers through
 * GetHeaderTenantId, validates it against the partition key, then either the operation context
 * (gateway mode) or the license and configured tenant list, and finally writes the accepted tenant
 * into the shared operation context. Existence checks are cached in memory under keys built by
 * GetTenantExistsCacheKey. Every query goes through the overridden GetQueryable, which hides
 * tenants with the default id, and deleting a tenant first deletes each project returned by the
 * project service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(true, null)]
public class TenantService :
    BaseEntityWithIdService<TestManagementDbContext, TenantEntity, TenantDto>,
    ITenantService,
    ITenantInfoService
{
    /// <summary>
    /// Prefix for existence cache keys; nameof makes the value the identifier's own text, so a
    /// tenant's key reads "TenantExistsCacheKey_" followed by its Guid.
    /// </summary>
    private const string TenantExistsCacheKey = nameof(TenantExistsCacheKey);

    private readonly IMemoryCache _cache;
    private readonly PlatformConfiguration _platformConfig;
    private readonly IOrchestratorSharedService _orchestratorService;
    private readonly IdentityServerConfiguration _identityServerConfig;
    private readonly IAggregatedConfigService _aggregatedConfigService;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IProjectService _projectService;

    public TenantService(
        IMemoryCache cache,
        IDbContextProvider<TestManagementDbContext> dbContextProvider,
        IServiceUtilities<TenantService> serviceUtilities,
        IOptions<PlatformConfiguration> platformConfig,
        IOptions<IdentityServerConfiguration> identityServerConfig,
        IServiceProxy<IAggregatedConfigService> aggregatedConfigServiceProxy,
        IServiceProxy<IOrchestratorSharedService> orchestratorServiceProxy,
        IHttpContextAccessor httpContextAccessor,
        IProjectService projectService) : base(dbContextProvider, serviceUtilities)
    {
        _cache = cache;
        _platformConfig = platformConfig.Value;
        _identityServerConfig = identityServerConfig.Value;
        // Each proxy is unwrapped to its Service; a null proxy or a null Service throws during
        // construction, while the cache and option values are not checked.
        _aggregatedConfigService = aggregatedConfigServiceProxy?.Service ?? throw new ArgumentNullException(nameof(aggregatedConfigServiceProxy));
        _orchestratorService = orchestratorServiceProxy?.Service ?? throw new ArgumentNullException(nameof(orchestratorServiceProxy));
        _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
        _projectService = projectService ?? throw new ArgumentNullException(nameof(projectService));
    }

    public async Task<IList<TenantDto>> GetAllTenantsAsync()
    {
        // ProjectTo puts the TenantDto mapping into the query itself, so only the mapped columns
        // are selected instead of loading full entities.
        var tenantsQuery = _serviceUtilities.Mapper
            .ProjectTo<TenantDto>(GetQueryable());

        return await tenantsQuery.ToListAsync();
    }

    public async Task<Guid> AuthenticateTenantAsync(string partitionKey, bool hasTenantFullAccess = false, bool checkTenantExists = false)
    {
        var tenantKey = string.Empty;
        var validTenantKey = false;

        var tenantKeyValue = Guid.Empty;

        var contextAccessor = _serviceUtilities.OperationContextAccessor;
        var headerTenantKey = GetHeaderTenantId();

        var partitionKeyProvided = !string.IsNullOrWhiteSpace(partitionKey);
        var headerTenantKeyProvided = headerTenantKey is not null;
        var gatewayEnabled = _platformConfig.IsGatewayEnabled();

        // Full-access callers must send a tenant header and all others must send a partition key,
        // so every call that gets past these two checks has at least one of them.
        if (hasTenantFullAccess && !headerTenantKeyProvided)
        {
            throw new SecurityTokenValidationException("Tenant header is missing.");
        }

        if (!hasTenantFullAccess && string.IsNullOrWhiteSpace(partitionKey))
        {
            throw new SecurityTokenValidationException("Partition key is missing.");
        }

        if (partitionKeyProvided || headerTenantKeyProvided)
        {
            if (gatewayEnabled)
            {
                // In gateway mode the tenant comes from the operation context and is accepted only
                // when it equals the header tenant and the caller either has full access or the
                // partition key matches the account key ignoring case, e.g. "AbC" matches "abc".
                tenantKey = contextAccessor.OperationContext.TenantKey?.ToString();

                if (contextAccessor.OperationContext.TenantKey is not null
                    && (hasTenantFullAccess || (partitionKeyProvided && contextAccessor.OperationContext.AccountKey?.ToString()?.ToLower() == partitionKey.ToLower()))
                    && headerTenantKeyProvided && contextAccessor.OperationContext.TenantKey == headerTenantKey)
                {
                    tenantKeyValue = contextAccessor.OperationContext.TenantKey.Value;
                    validTenantKey = true;
                }
            }
            else
            {
                // Outside gateway mode the partition key takes precedence over the header, and the
                // chosen text must parse as a Guid.
                tenantKey = partitionKeyProvided ? partitionKey : headerTenantKey?.ToString();
                validTenantKey = Guid.TryParse(tenantKey, out tenantKeyValue);

                if (validTenantKey)
                {
                    if (_aggregatedConfigService.IsMultitenancyEnabled())
                    {
                        // The context is switched to this tenant before the license call; if the
                        // license is missing the exception propagates with the context already
                        // switched.
                        contextAccessor.OperationContext.WithTenant(tenantKeyValue);

                        var hasTestAutomationLicense = await _orchestratorService.HasTestAutomationLicense();

                        if (!hasTestAutomationLicense)
                        {
                            throw new SecurityTokenValidationException($"TestAutomation feature is not enabled on tenant {tenantKey}");
                        }
                    }
                    else
                    {
                        // Single-tenant mode accepts only keys listed in the identity server
                        // configuration, compared ignoring case against the original key text.
                        validTenantKey = _identityServerConfig.Tenants.Any(p => p.ToLower() == tenantKey.ToLower());
                    }
                }
            }
        }

        if (!validTenantKey)
        {
            // tenantKey holds whatever text was examined, possibly unparsed, so the log shows what
            // the caller sent.
            var errorMessage = $"Attempting to authenticate with invalid tenantKey ({tenantKey})";
            _serviceUtilities.Logger.LogError(errorMessage);
            throw new SecurityTokenValidationException(errorMessage);
        }

        // Still needed after validation because the non-gateway path may have picked the partition
        // key: partition key G1 with header G2 fails here.
        if (headerTenantKeyProvided && tenantKeyValue != headerTenantKey)
        {
            throw new SecurityTokenValidationException("Tenant information mismatch.");
        }

        // Existence is checked only on request and goes through the cache in
        // CheckTenantExistsAsync.
        if (checkTenantExists && !await CheckTenantExistsAsync(tenantKeyValue))
        {
            var errorMessage = $"Provided TenantId {tenantKeyValue} doesn't exist.";
            _serviceUtilities.Logger.LogError(errorMessage);
            throw new SecurityTokenValidationException(errorMessage);
        }

        // On success the operation context always ends up holding the returned tenant.
        if (contextAccessor.OperationContext.TenantKey != tenantKeyValue)
        {
            contextAccessor.OperationContext.WithTenant(tenantKeyValue);
        }

        return tenantKeyValue;
    }

    public async Task<bool> CheckTenantExistsAsync(Guid tenantId)
    {
        var cacheKey = GetTenantExistsCacheKey(tenantId);
        // Entries are stored without expiration options, so a cached false keeps being returned
        // until the entry leaves the cache; the public key helper lets other code build the same
        // key.
        if (_cache.TryGetValue(cacheKey, out bool tenantExists))
        {
            return tenantExists;
        }

        tenantExists = await GetQueryable().AnyAsync(t => t.Id == tenantId);
        _cache.Set(cacheKey, tenantExists);

        return tenantExists;
    }

    public static string GetTenantExistsCacheKey(Guid tenantID)
    {
        return string.Join("_", TenantExistsCacheKey, tenantID.ToString());
    }

    public async Task<TenantDto> GetByIdAsync(Guid tenantId)
    {
        // Returns null when no tenant matches, including tenants hidden by GetQueryable.
        return await _serviceUtilities.Mapper.ProjectTo<TenantDto>(GetQueryable()).FirstOrDefaultAsync(t => t.Id == tenantId);
    }

    /// <summary>
    /// Both ids must match on the same row; tenants hidden by GetQueryable always give false.
    /// </summary>
    public Task<bool> IsTenantPartOfAccountAsync(Guid tenantId, Guid accountId)
        => GetQueryable().AnyAsync(t => t.AccountId == accountId && t.Id == tenantId);

    public Task<bool> IsTenantSoftDeletedAsync(Guid tenantId)
    {
        using var _ = _operationContextAccessor.SetScoped(op => op.WithSoftDeleteFilteringDisabled());
        // The scoped override turns off soft-delete filtering so rows with IsDeleted set are
        // visible to this query.
        return GetQueryable().AnyAsync(t => t.Id == tenantId && t.IsDeleted);
    }

    public async Task DeleteAsync(DeleteTenant cmd)
    {
        await DeleteEntityAsync(cmd, cmd.Id);
    }

    /// <summary>
    /// Projects are deleted one at a time, awaited in sequence, each command carrying the tenant
    /// command's CorrelationId; a failure stops the loop with earlier projects already deleted.
    /// </summary>
    protected override async Task OnBeforeDelete(TenantEntity entity, ICommand command)
    {
        var projects = await _projectService.GetAll();

        foreach(var project in projects)
        {
            await _projectService.DeleteAsync(new DeleteProject()
            {
                Id = project.Id,
                CorrelationId = command.CorrelationId
            });
        }
    }

    protected override IQueryable<TenantEntity> GetQueryable()
    {
        // this is to exclude the tenants created when DefaultTenant is used.
        return base.GetQueryable().Where(tenant => tenant.Id != default);
    }

    /// <summary>
    /// Order: the internal header (gateway mode only), then the global header in either mode, then
    /// the configured default tenant in gateway mode, otherwise null. Only the first value of a
    /// header is read, and an unparseable value falls through to the next option, e.g. a non-Guid
    /// internal header with gateway on yields the global header or the default key.
    /// </summary>
    private Guid? GetHeaderTenantId()
    {
        var gatewayEnabled = _platformConfig.IsGatewayEnabled();
        if (gatewayEnabled && _httpContextAccessor.HttpContext.Request.Headers.TryGetValue("X-UiPath-Internal-TenantId", out var tenantValue)
            && Guid.TryParse(tenantValue.FirstOrDefault(), out var tenantIdValue))
        {
            return tenantIdValue;
        }
        else if (_httpContextAccessor.HttpContext.Request.Headers.TryGetValue("X-UiPath-TenantGlobalId", out var tenantGlobalValue)
                 && Guid.TryParse(tenantGlobalValue.FirstOrDefault(), out var tenantGlobalIdValue))
        {
            return tenantGlobalIdValue;
        }
        else if (gatewayEnabled)
        {
            // email tenants have no tenant association in Gateway. Use Default tenant in this case.
            return _platformConfig.DefaultTenantKey;
        }

        return null;
    }
}
