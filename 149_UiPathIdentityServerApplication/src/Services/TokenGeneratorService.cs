/*
 * Issues JWTs through IdentityServerTools for the client generatedClient: one for client
 * management, and one that acts as the host partition's admin user against the Orchestrator API.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityServer4;
using UiPath.IdentityServer.Application.Services.Interfaces;

namespace UiPath.IdentityServer.Application.Services
{
    public class TokenGeneratorService : ITokenGeneratorService
    {
        private readonly IdentityServerTools _identityServerTools;
        private readonly IPartitionService _partitionService;

        public TokenGeneratorService(IdentityServerTools identityServertools, IPartitionService partitionService)
        {
            _identityServerTools = identityServertools;
            _partitionService = partitionService;
        }

        public async Task<string> GenerateClientManagementTokenAsync()
        {
            // 3600 is the lifetime in seconds, one hour; the first list holds scopes and the
            // second audiences.
            return await _identityServerTools.IssueClientJwtAsync("generatedClient",
                3600,
                new List<string> { "IdentityServerClientManagement" },
                new List<string> { "IdentityServerApi" });
        }

        public async Task<string> GenerateOrchestratorClientTokenAsync()
        {
            // The host partition and host user supply the prt_id and sub claims, so the token
            // stands for the host admin within the host partition.
            var hostPartition = await _partitionService.GetHostPartitionAsync();
            var hostAdminUser = await _partitionService.GetHostUserAsync();

            return await _identityServerTools.IssueClientJwtAsync("generatedClient",
                3600,
                new List<string> { "OrchestratorApiUserAccess", "email", "openid", "profile", "tenant" },
                new List<string> { "OrchestratorApiUserAccess" },
                new List<Claim>()
                {
                    new Claim("sub", hostAdminUser.Id.ToString()),
                    new Claim("prt_id", hostPartition.GlobalId.ToString())
                });
        }
    }
}
