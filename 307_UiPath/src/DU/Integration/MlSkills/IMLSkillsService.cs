/*
 * Service contract for three operations: listing ML skills with query options, looking one up by
 * name, and writing an audit log entry. The listing returns the skills together with a total count
 * that may be null. Only the lookup by name takes no cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DU.AiFabricClient.Model;
using UiPath.DU.Integration.AiFabric;

namespace UiPath.DU.Integration.MlSkills
{
    public interface IMLSkillsService
    {
        Task<(IList<MLSkillDto> mlSkillsDto, long? totalCount)> GetDUMLSkillsAsync(AiFabricQueryOptions queryOptions, CancellationToken cancellationToken = default);
        Task<MLLogDto> CreateAuditLogAsync(AuditLogMessage auditLogMessage, CancellationToken cancellationToken = default);
        Task<MLSkillDto> GetMLSkillByNameAsync(string mlSkillName);
    }
}
