using UiPath.Excel.Activities.Design.Rules;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    /// <summary>
    /// Adds the metadata collector that tracks how projects use the Excel activities, where the host's analyzer
    /// collects metadata.
    /// </summary>
    internal class AnalyzerTrackingRuleConfiguration : ApiRegistrationBase
    {
        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api?.WorkflowAnalyzerConfigService != null;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            api.WorkflowAnalyzerConfigService.AddMetadata(ExcelTrackingRule.Get(api));
        }
    }
}
