/*
 * Keeps rule processors keyed by the category name GovernanceCategoryConfig derives from a type
 * argument, and passes through the robotics-ops service's policy content.
 */
using System.Collections.Generic;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Orchestrator.RoboticsOps.Services;

namespace UiPath.Studio.Governance.Services
{
    public class RoboticsOpsGovernanceService : IRoboticsOpsGovernanceService
    {
        private readonly Dictionary<string, IRuleProcessor> _ruleProcessors;
        private readonly IRoboticsOpsService _roboticsOpsService;

        public RoboticsOpsGovernanceService(IRoboticsOpsService roboticsOpsService)
        {
            _ruleProcessors = new Dictionary<string, IRuleProcessor>();
            _roboticsOpsService = roboticsOpsService;
        }

        public string PolicyContent => _roboticsOpsService.PolicyContent;

        public IRuleProcessor GetRuleProcessor<T>()
        {
            var ruleProcessorType = GovernanceCategoryConfig.GetCategoryName<T>();
            // Returns null when nothing is registered for the category of T.
            return _ruleProcessors.TryGetValue(ruleProcessorType, out var ruleProcessor) ? ruleProcessor : null;
        }

        public void RegisterRuleProcessor<T>(IRuleProcessor ruleProcessor)
        {
            var ruleProcessorType = GovernanceCategoryConfig.GetCategoryName<T>();
            // Dictionary.Add throws ArgumentException if a processor is already registered under
            // the same category name.
            _ruleProcessors.Add(ruleProcessorType, ruleProcessor);
        }
    }
}
