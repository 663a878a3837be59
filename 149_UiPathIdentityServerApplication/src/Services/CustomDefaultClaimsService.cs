/*
 * Adds robot-specific claims to access tokens on top of those produced by IdentityServer4's
 * default claims service. When the requesting client is allowed the "Robot" scope, the presented
 * secret is hashed and looked up together with the client id to find robot properties. The
 * partition of those properties must exist and be active before partition and robot claims are
 * issued. Any failed step leaves the extra list empty, so the token still carries the default
 * claims.
 */
using IdentityModel;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Validation;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services
{
    /// <summary>
    /// Extending DefaultClaimsService from IdentityServer4 to include extra claims.
    /// </summary>
    public class CustomDefaultClaimsService : DefaultClaimsService
    {
        private readonly IRobotPropertiesService _robotPropertiesService;
        private readonly IPartitionService _partitionService;

        public CustomDefaultClaimsService(IProfileService profile, ILogger<DefaultClaimsService> logger, IRobotPropertiesService robotPropertiesService, IPartitionService partitionService) : base(profile, logger)
        {
            _robotPropertiesService = robotPropertiesService;
            _partitionService = partitionService;
        }

        public override async Task<IEnumerable<Claim>> GetAccessTokenClaimsAsync(ClaimsPrincipal subject, IdentityServer4.Models.Resources resources, ValidatedRequest request)
        {
            // The extra claims come first in the returned list and the default claims are appended
            // after them.
            var defaultClaims = await base.GetAccessTokenClaimsAsync(subject, resources, request);
            var updatedList = await GetAdditionalClaims(request);
            updatedList.AddRange(defaultClaims);
            return updatedList;
        }

        protected async Task<List <Claim>> GetAdditionalClaims(ValidatedRequest request)
        {
            var claimsList = new List<Claim>();

            Logger.LogDebug("Getting additional claims");
            // The scope name match ignores case. A request with no client skips the robot lookup,
            // because the null-conditional comparison then evaluates to false.
            if (request.Client?.AllowedScopes.FirstOrDefault(scope => scope.Equals("Robot", System.StringComparison.OrdinalIgnoreCase)) != null)
            {
                // Robot properties are found by the hash of the presented secret credential,
                // produced with IdentityModel's ToSha256, together with the client id.
                var hashedSecret = request.Secret.Credential.ToString().ToSha256();
                RobotProperties robotProperties = await _robotPropertiesService.GetAsync(hashedSecret, request.Client.ClientId);
                if (robotProperties == null)
                {
                    Logger.LogDebug("Found no robot with the given hashed secret");
                    return claimsList;
                }

                Logger.LogDebug("Found robot with user key: {robotUserKey}", robotProperties.RobotUserKey);
                var partition = await _partitionService.GetAsync(robotProperties.PartitionId);
                // A partition that exists but has any status other than Active is treated like a
                // missing one.
                if (partition == null || partition.Status != PartitionStatus.Active)
                {
                    Logger.LogDebug("Found no active partition with id: {partitionId}", robotProperties.PartitionId);
                    return claimsList;
                }

                // "prt_id" carries the partition's GlobalId rather than the PartitionId used for
                // the lookup, and both "ruid" and "sub" carry the robot user key.
                claimsList.Add(new Claim("prt_id", partition.GlobalId.ToString()));
                claimsList.Add(new Claim("ruid", robotProperties.RobotUserKey.ToString()));
                claimsList.Add(new Claim("sub", robotProperties.RobotUserKey.ToString()));
                claimsList.Add(new Claim("ver", "1.0"));
            }

            return claimsList;
        }
    }
}
