/*
 * Adjusts token lifetimes before Duende's token response generator issues access and refresh
 * tokens. Both overridden entry points, for new access tokens and refresh-token requests, call
 * UpdateTokenLifetimesAsync first and then defer to the base class, so the base builds tokens from
 * lifetimes already rewritten on the request and client. Lifetimes change only when the client's
 * stored detail belongs to a host partition and a targeted feature flag is on: client credentials
 * are gated by client id, and other grants by the caller's prt_id claim.
 */
using System.Security.Claims;
using Duende.IdentityServer.ResponseHandling;
using Duende.IdentityServer.Services;
using Duende.IdentityServer.Stores;
using Duende.IdentityServer.Validation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.FeatureFlags;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Infrastructure.Extensions;
using UiPath.IdentityServer.Infrastructure.Repositories;

namespace UiPath.IdentityServer.Application.ResponseHandling
{
    public class UiPathTokenResponseGenerator : TokenResponseGenerator
    {
        /// <summary>
        /// 43200 seconds is 12 hours; it is written to both the absolute and sliding refresh token
        /// lifetimes when the override applies.
        /// </summary>
        public const int DefaultRefreshTokenLifetimeInSecs = 43200;

        /// <summary>
        /// 3600 seconds is one hour, written to both the client and the request access token
        /// lifetime.
        /// </summary>
        public const int DefaultAccessTokenLifetimeInSecs = 3600;

        private readonly ITargetedFeatureFlagService _targetedFeatureFlagService;
        private readonly IClientDetailStore _clientDetailStore;
        private readonly IPartitionService _partitionService;

        public UiPathTokenResponseGenerator(ISystemClock clock,
            ITokenService tokenService,
            IRefreshTokenService refreshTokenService,
            IScopeParser scopeParser,
            IResourceStore resources,
            IClientStore clients,
            ILogger<TokenResponseGenerator> logger,
            ITargetedFeatureFlagService targetedFeatureFlagService,
            IClientDetailStore clientDetailStore,
            IPartitionService partitionService)
            : base(clock, tokenService, refreshTokenService, scopeParser, resources, clients, logger)
        {
            _targetedFeatureFlagService = targetedFeatureFlagService;
            _clientDetailStore = clientDetailStore;
            _partitionService = partitionService;
        }

        protected override async Task<(string accessToken, string? refreshToken)> CreateAccessTokenAsync(ValidatedTokenRequest request)
        {
            // Must run before the base call so that the access token it creates picks up the
            // overridden lifetime.
            await UpdateTokenLifetimesAsync(request, request.Subject);

            return await base.CreateAccessTokenAsync(request);
        }

        protected override async Task<TokenResponse> ProcessRefreshTokenRequestAsync(TokenRequestValidationResult request)
        {
            // The subject comes from the refresh token being redeemed, since a refresh request
            // carries no freshly authenticated user.
            await UpdateTokenLifetimesAsync(request.ValidatedRequest, request?.ValidatedRequest?.RefreshToken?.Subject);

            return await base.ProcessRefreshTokenRequestAsync(request);
        }

        // if the client belongs to a host owned partitions
        // update the request access token and refresh token lifetime
        protected async Task UpdateTokenLifetimesAsync(ValidatedTokenRequest tokenRequest, ClaimsPrincipal? principal)
        {
            // A null request is logged and skipped, leaving the base class to handle it.
            if (tokenRequest == null)
            {
                Logger.LogError("TokenRequest is null.");

                return;
            }

            var client = tokenRequest.Client;
            var (clientDetail, partition) = await GetClientDetailsAsync(client);

            // Clients with no stored detail, no partition, or a non-host partition keep their
            // configured lifetimes.
            if (clientDetail == null || partition == null || !partition.IsHost())
            {
                return;
            }

            var overrideTokenLifetime = false;
            Claim? partitionIdClaim = null;

            if (tokenRequest.GrantType == "client_credentials")
            {
                overrideTokenLifetime = _targetedFeatureFlagService
                    .IsFeatureEnabledForClientId("EnableClientTokenLifetimeOverride",
                    client!.ClientId);
            }
            else
            {
                // Only the first prt_id claim is used; with no principal or no such claim the
                // override stays off.
                partitionIdClaim = principal?.Claims?
                    .FirstOrDefault(c => c.Type.Equals("prt_id"));

                // A claim value that is not a GUID makes the Guid constructor throw, which ends
                // token generation.
                overrideTokenLifetime = partitionIdClaim != null &&
                    _targetedFeatureFlagService.IsFeatureEnabledForPartitionId("EnablePartitionTokenLifetimeOverride",
                    new Guid(partitionIdClaim.Value));
            }

            if (overrideTokenLifetime)
            {
                // For client credentials the partition claim is never read, so the logged
                // partition is null.
                Logger.LogInformation("Updating token lifetimes for grant type {grantType}, client {clientId} and partition {partitionGlobalId}",
                    tokenRequest.GrantType, client!.ClientId, partitionIdClaim?.Value);

                // The refresh lifetimes are left untouched when the client is opted out through
                // DisableClientRefreshTokenLifetimeOverride; the access lifetime is still
                // overridden.
                if (!_targetedFeatureFlagService.IsFeatureEnabledForClientId("DisableClientRefreshTokenLifetimeOverride", client.ClientId))
                {
                    client!.AbsoluteRefreshTokenLifetime = DefaultRefreshTokenLifetimeInSecs;
                    client!.SlidingRefreshTokenLifetime = DefaultRefreshTokenLifetimeInSecs;
                }

                client!.AccessTokenLifetime = DefaultAccessTokenLifetimeInSecs; ;
                // The request also carries the lifetime, so both the client and the request are
                // set to the same value.
                tokenRequest.AccessTokenLifetime = DefaultAccessTokenLifetimeInSecs;
            }
        }

        /// <summary>
        /// Returns (null, null) when there is no client or no stored detail; otherwise the
        /// partition comes from the partition service and may itself be null, which the caller
        /// checks.
        /// </summary>
        private async Task<(ClientDetail?, Partition?)> GetClientDetailsAsync(Duende.IdentityServer.Models.Client? client)
        {
            if (client == null)
            {
                return new(null, null);
            }

            var clientDetail = await _clientDetailStore.GetAsync(client.ClientId, CancellationTokenProvider.Current);

            if (clientDetail == null)
            {
                return new(null, null);
            }

            return new(clientDetail, await _partitionService.GetAsync(clientDetail.PartitionId));
        }
    }
}
