/*
 * Adds workflow analyzer rules to the designer's analyzer configuration service whenever an API
 * object is present. Four rules are always offered, and a fifth is offered only when the host
 * reports the WorkflowAnalyzerV8 feature. The two saved-for-later rules receive the api object
 * itself for their own feature check.
 */
using UiPath.Activities.System.Design.Rules;
using UiPath.Activities.System.Design.Rules.DesignBestPractices;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.RulesLibrary.Rules.Usage;

namespace UiPath.Activities.System.Design.ApiRegistration
{
    internal sealed class RegisterAnalyzerConfiguration : ApiRegistrationBase
    {
        public override bool CanPerformRegistration(UiPath.Studio.Activities.Api.IWorkflowDesignApi api)
        {
            return api != null;
        }

        protected override void PerformRegistration(UiPath.Studio.Activities.Api.IWorkflowDesignApi api)
        {
            // The service may be null. Each AddRule call uses ?., so a missing service adds
            // nothing without throwing, while the feature check below still runs against api.
            var analyzerConfig = api.WorkflowAnalyzerConfigService;
            analyzerConfig?.AddRule(UnusedSavedForLaterRule.Get(api));
            analyzerConfig?.AddRule(UninitializedSavedForLaterRule.Get(api));
            analyzerConfig?.AddRule(MinimumLogMessagesRule.Get());
            analyzerConfig?.AddRule(PersistenceBestPracticeRule.Get());

            if (api.HasFeature("WorkflowAnalyzerV8"))
            {
                analyzerConfig?.AddRule(PrivateFileInvokeRule.Get());
            }
        }
    }
}
