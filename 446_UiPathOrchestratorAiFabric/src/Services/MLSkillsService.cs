/*
 * Thin adapter from the OData controllers to the ML skills calls of the AI Fabric client. Each
 * method forwards the skill id, name, paging and sorting values it needs from
 * IAiFabricQueryOptions, plus the cancellation token. It fills the client's other positional
 * arguments with empty strings or null. It then unwraps the response envelope down to its data, or
 * to list and total count.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.AiFabric.Configuration;
using UiPath.Orchestrator.AiFabric.Model;

namespace UiPath.Orchestrator.AiFabric.Services
{
    public class MLSkillsService : IMLSkillsService
    {
        private readonly AiFabricConfig _config;
        private readonly IAiFabricClient _aiFabricClient;
        private readonly IAiFabricService _aiFabricService;

        public MLSkillsService(AiFabricConfig config, IAiFabricClient aiFabricClient,  IAiFabricService aiFabricService)
        {
            _config = config;
            _aiFabricClient = aiFabricClient;
            _aiFabricService = aiFabricService;
        }
        
        /// <summary>
        /// Returns one page of skills and the overall count. The only filter is queryOptions.Name;
        /// page and sort values go through unchanged.
        /// </summary>
        public async Task<(IList<MLSkillDto>, long?)> GetMLSkillsAsync(IAiFabricQueryOptions queryOptions, CancellationToken cancellationToken = default)
        {
            var mlSkillsResultModel = await _aiFabricClient.MLSkillsAPIs.GetMLSkillsUsingGETAsync(
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                queryOptions.Name,
                null,
                queryOptions.PageNum,
                queryOptions.PageSize,
                queryOptions.SortBy,
                queryOptions.SortOrder,
                null,
                cancellationToken);
            // No response gives an empty list and count 0. A response whose Data is null passes
            // the null checks below and yields (null, null) instead.
            if (mlSkillsResultModel == null)
            {
                return (new List<MLSkillDto>(), 0);
            }
            return (mlSkillsResultModel?.Data?.DataList, mlSkillsResultModel?.Data?.TotalCount);
        }

        /// <summary>
        /// Returns the envelope's Data, or null when either the response or its Data is missing.
        /// </summary>
        public async Task<MLSkillDto> GetMLSkillByIdAsync(string mlSkillId, CancellationToken cancellationToken = default)
        {
            var mlSkillResultModel = await _aiFabricClient.MLSkillsAPIs.GetMLSkillByIdUsingGETAsync(
                string.Empty,
                mlSkillId,
                string.Empty,
                string.Empty,
                null,
                cancellationToken);

            return mlSkillResultModel?.Data;
        }

        /// <summary>
        /// Unlike GetMLSkillsAsync, there is no branch for a missing response. A missing reply or
        /// missing Data therefore gives (null, null), which the controller turns into an empty page
        /// with a null count.
        /// </summary>
        public async Task<(IList<MLSkillVersionDto>, long?)> GetMLSkillVersionsAsync(string mlSkillId, IAiFabricQueryOptions queryOptions, CancellationToken cancellationToken = default)
        {
            var mlSkillVersionsResultModel = await _aiFabricClient.MLSkillsAPIs.GetMLSkillVersionsUsingGETAsync(
                string.Empty,
                mlSkillId,
                string.Empty,
                string.Empty,
                null,
                queryOptions.PageNum,
                queryOptions.PageSize,
                queryOptions.SortBy,
                queryOptions.SortOrder,
                cancellationToken);

            return (mlSkillVersionsResultModel?.Data?.DataList, mlSkillVersionsResultModel?.Data?.TotalCount);
        }

    }
}
