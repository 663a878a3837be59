using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DU.AiFabricClient.Model;
using UiPath.DU.Integration.AiFabric;

namespace UiPath.DU.Integration.MlSkills
{
    /// <summary>
    /// ML skills and audit logs through the AI Fabric client.
    /// </summary>
    internal sealed class MLSkillsService : IMLSkillsService
    {
        private readonly IAiFabricClient _client;

        public MLSkillsService(IAiFabricClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public async Task<(IList<MLSkillDto> mlSkillsDto, long? totalCount)> GetDUMLSkillsAsync(AiFabricQueryOptions queryOptions, CancellationToken cancellationToken = default)
        {
            var page = await _client.MlSkillsApi.GetMLSkillsAsync(queryOptions, null, cancellationToken).ConfigureAwait(false);
            return (page?.DataList ?? new List<MLSkillDto>(), page?.TotalCount);
        }

        public Task<MLLogDto> CreateAuditLogAsync(AuditLogMessage auditLogMessage, CancellationToken cancellationToken = default) =>
            _client.AuditLogsAPIs.CreateAuditLogAsync(auditLogMessage, cancellationToken);

        /// <summary>The skill whose name is exactly the given one (ignoring case); null when there is none.</summary>
        public async Task<MLSkillDto> GetMLSkillByNameAsync(string mlSkillName)
        {
            var page = await _client.MlSkillsApi.GetMLSkillsAsync(new AiFabricQueryOptions(), mlSkillName).ConfigureAwait(false);
            return page?.DataList?.FirstOrDefault(skill => string.Equals(skill.Name, mlSkillName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
