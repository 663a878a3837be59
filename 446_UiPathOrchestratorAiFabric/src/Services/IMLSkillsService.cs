using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.AiFabric.Model;

namespace UiPath.Orchestrator.AiFabric.Services
{
    /// <summary>
    /// Higher-level wrapper that returns plain DTOs instead of response envelopes.
    /// </summary>
    public interface IMLSkillsService
    {
        /// <summary>
        /// Gets the list of ML skills
        /// </summary>
        Task<(IList<MLSkillDto>, long?)> GetMLSkillsAsync(IAiFabricQueryOptions queryOptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get the details of an MLSkill
        /// </summary>
        Task<MLSkillDto> GetMLSkillByIdAsync(string mlSkillId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets list of ML skill versions
        /// </summary>
        Task<(IList<MLSkillVersionDto>, long?)> GetMLSkillVersionsAsync(string mlSkillId, IAiFabricQueryOptions queryOptions, CancellationToken cancellationToken = default);
    }
}
