using System.Threading;
using System.Threading.Tasks;
using UiPath.DU.AiFabricClient.Model;

namespace UiPath.DU.AiFabricClient
{
    /// <summary>
    /// The ML skills part of the AI Fabric service API, as the integration client exposes it.
    /// </summary>
    public interface IMLSkillsAPIs
    {
        /// <summary>The ML skills, filtered by name when one is given, paged as the options say.</summary>
        Task<PageListingDtoOfMLSkillDto> GetMLSkillsAsync(AiFabricQueryOptions queryOptions, string name = null, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// The audit log part of the AI Fabric service API, as the integration client exposes it.
    /// </summary>
    public interface IAuditLogsAPIs
    {
        Task<MLLogDto> CreateAuditLogAsync(AuditLogMessage auditLogMessage, CancellationToken cancellationToken = default);
    }
}
