using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using AutoMapper;
using IdentityModel;
using IdentityServer4;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Models;

namespace UiPath.IdentityServer.Web.Application.Services
{
    /// <summary>
    /// Builds the models of the login, logout and logged-out pages from the pending authorization
    /// or logout request. The login page lists the external providers of the tenant named in the
    /// return URL's acr_values (tenant:GUID, or "host"), else those of the host partition; an
    /// exclusive provider turns the user-name and password form off.
    /// </summary>
    public class ModelBuilderService : IModelBuilderService
    {
        private readonly IIdentityServerInteractionService _interaction;
        private readonly IClientStore _clientStore;
        private readonly IExternalIdentityProviderService _providerService;
        private readonly IPartitionService _partitionService;
        private readonly ITenantService _tenantService;
        private readonly IUrlSplitterService _urlSplitterService;
        private readonly IAuthenticationHandlerProvider _handlerProvider;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IMapper _mapper;
        private readonly AppSettings _settings;

        public ModelBuilderService(IIdentityServerInteractionService interaction, IClientStore clientStore,
            IExternalIdentityProviderService providerService, IPartitionService partitionService, ITenantService tenantService,
            IUrlSplitterService urlSplitterService, IAuthenticationHandlerProvider handlerProvider,
            IHttpContextAccessor httpContextAccessor, IMapper mapper, IOptions<AppSettings> settings)
        {
            _interaction = interaction;
            _clientStore = clientStore;
            _providerService = providerService;
            _partitionService = partitionService;
            _tenantService = tenantService;
            _urlSplitterService = urlSplitterService;
            _handlerProvider = handlerProvider;
            _httpContextAccessor = httpContextAccessor;
            _mapper = mapper;
            _settings = settings.Value;
        }

        public async Task<LoginModel> CreateLoginModelAsync(string returnUrl)
        {
            var model = new LoginModel
            {
                CookieExpireMinutes = _settings.CookieExpireMinutes,
                OrchestratorUrl = _settings.OrchestratorUrl,
                ExternalIdentityProviders = new List<ExternalIdentityProviderModel>()
            };

            var context = await _interaction.GetAuthorizationContextAsync(returnUrl);
            if (context?.ClientId != null)
            {
                var client = await _clientStore.FindEnabledClientByIdAsync(context.ClientId);
                model.ClientName = client?.ClientName ?? context.ClientId;
            }

            var partition = await GetRequestedPartitionAsync(returnUrl);
            IEnumerable<ExternalIdentityProvider> providers;
            if (partition != null)
            {
                model.TenantName = (await _tenantService.GetByPartitionIdAsync(partition.Id))?.Name;
                providers = await _providerService.GetAllUsableProvidersAsync(partition);
            }
            else
            {
                providers = await _providerService.GetHostPartitionActiveExternalIdentityProvidersAsync();
            }

            var active = (providers ?? Enumerable.Empty<ExternalIdentityProvider>()).Where(p => p.IsActive).ToList();
            model.ExternalIdentityProviders = _mapper.Map<List<ExternalIdentityProviderModel>>(active);

            var exclusive = active.FirstOrDefault(p => p.IsExclusive);
            if (exclusive != null)
            {
                model.EnableBasicAuth = false;
                model.ExternalLogoutUrl = exclusive.LogoutUrl;
            }

            return model;
        }

        public async Task<LogoutModel> CreateLogoutModelAsync(string logoutId, ClaimsPrincipal user)
        {
            var model = new LogoutModel { LogoutId = logoutId };

            if (user?.Identity?.IsAuthenticated != true)
            {
                model.ShowLogoutPrompt = false;
            }

            var context = await _interaction.GetLogoutContextAsync(logoutId);
            if (context != null)
            {
                model.PostLogoutRedirectUri = context.PostLogoutRedirectUri;
                if (!context.ShowSignoutPrompt)
                {
                    model.ShowLogoutPrompt = false;
                }
            }

            var idp = user?.FindFirst(JwtClaimTypes.IdentityProvider)?.Value;
            if (idp != null && idp != IdentityServerConstants.LocalIdentityProvider
                && await SupportsSignOutAsync(idp))
            {
                model.TriggerExternalSignout = true;
                model.ExternalAuthenticationScheme = idp;
                model.LogoutId ??= await _interaction.CreateLogoutContextAsync();

                if (int.TryParse(user.FindFirst("ext_idp_id")?.Value, out var providerId))
                {
                    var provider = await _providerService.GetAsync(providerId);
                    if (provider != null)
                    {
                        model.ExternalAuthenticationClientId = provider.ClientId;
                        model.ExternalAuthenticationClientSecret = provider.ClientSecret;
                        model.ExternalAuthenticationAuthority = provider.Authority;
                        model.ExternalAuthenticationLogoutUrl = provider.LogoutUrl;
                    }
                }
            }

            return model;
        }

        public async Task<LoggedOutModel> CreateLoggedOutModelAsync(string logoutId)
        {
            var context = await _interaction.GetLogoutContextAsync(logoutId);
            return new LoggedOutModel
            {
                PostLogoutRedirectUri = context?.PostLogoutRedirectUri,
                ClientName = string.IsNullOrEmpty(context?.ClientName) ? context?.ClientId : context.ClientName,
                SignOutIframeUrl = context?.SignOutIFrameUrl
            };
        }

        private async Task<Partition> GetRequestedPartitionAsync(string returnUrl)
        {
            var acrValues = _urlSplitterService.GetAcrValuesFromReturnUrl(returnUrl);
            if (acrValues == null || !acrValues.TryGetValue("tenant", out var tenant) || string.IsNullOrWhiteSpace(tenant))
            {
                return null;
            }

            if (string.Equals(tenant, "host", StringComparison.OrdinalIgnoreCase))
            {
                return await _partitionService.GetHostPartitionAsync();
            }

            return Guid.TryParse(tenant, out var globalId) ? await _partitionService.GetAsync(globalId) : null;
        }

        private async Task<bool> SupportsSignOutAsync(string scheme)
        {
            var httpContext = _httpContextAccessor.HttpContext;
            if (httpContext == null)
            {
                return false;
            }

            var handler = await _handlerProvider.GetHandlerAsync(httpContext, scheme);
            return handler is IAuthenticationSignOutHandler;
        }
    }
}
