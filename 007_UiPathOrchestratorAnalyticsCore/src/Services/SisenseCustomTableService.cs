/*
 * Reports for a tenant how many custom tables Insights uses and the configured limit for them. The
 * count sums whitelisted processes, process groups, whitelisted queues and queue groups. The limit
 * is parsed from the "Insights.SisenseCustomTable.Threshold" setting. Both methods log any failure
 * and rethrow it as a BadRequestException with OperationFailed and "AnalyticsDbQueryFailure".
 */
using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Analytics.Core.Services
{
    public class SisenseCustomTableService : DomainServiceBase, ISisenseCustomTableService
    {
        private const string THRESHOLD = "Insights.SisenseCustomTable.Threshold";

        private readonly IAnalyticsProcessNameRepository _analyticsProcessNameRepository;
        private readonly IAnalyticsQueueNameRepository _analyticsQueueNameRepository;
        private readonly IAnalyticsSettingsRepository _analyticsSettingsRepository;

        public SisenseCustomTableService(
            IAnalyticsProcessNameRepository analyticsProcessNameRepository,
            IAnalyticsQueueNameRepository analyticsQueueNameRepository, 
            IAnalyticsSettingsRepository analyticsSettingsRepository)
        {
            _analyticsProcessNameRepository = analyticsProcessNameRepository;
            _analyticsQueueNameRepository = analyticsQueueNameRepository;
            _analyticsSettingsRepository = analyticsSettingsRepository;
        }

        public async Task<int> GetCustomTableCountAsync(int tenantId)
        {
            try
            {
                // All four queries start before any await, so they run concurrently; reading
                // .Result below does not block, because WhenAll has already completed. Example: 3
                // processes, 1 process group, 2 queues and 0 queue groups give 6.
                var processesTask = _analyticsProcessNameRepository.GetWhitelistedProcessesAsync(tenantId);
            var processGroupsTask = _analyticsProcessNameRepository.GetProcessGroupsAsync(tenantId);
            var queuesTask = _analyticsQueueNameRepository.GetWhitelistedQueuesAsync(tenantId);
            var queueGroupsTask = _analyticsQueueNameRepository.GetQueueGroupsAsync(tenantId);

            await Task.WhenAll(processesTask, processGroupsTask, queuesTask, queueGroupsTask);

            return processesTask.Result.Count + queuesTask.Result.Count + processGroupsTask.Result.Count + queueGroupsTask.Result.Count;            
            }
            catch(Exception e)
            {
                const string s = "Error during data retrieving in Insights DB for custom/group tables";
                Logger.Error(s, e);
                throw new BadRequestException(ErrorCode.OperationFailed, (LocalizableMessage)"AnalyticsDbQueryFailure", e);
            }
        }

        public async Task<int> GetCustomTableThresholdAsync(int tenantId)
        {
            try
            {
                UiAnalyticsSetting threshold = await _analyticsSettingsRepository.GetUiAnalyticsSetting(tenantId, THRESHOLD);
                // A missing setting or a non-integer value makes this throw, and the error is
                // turned into the BadRequestException below; a value of "25" returns 25.
                return Int32.Parse(threshold.Value);
            } catch(Exception e)
            {
                const string s = "Error during data retrieving in Insights DB for threshold";
                Logger.Error(s, e);
                throw new BadRequestException(ErrorCode.OperationFailed, (LocalizableMessage)"AnalyticsDbQueryFailure", e);
            }
        }
    }
}
