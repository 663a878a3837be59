/*
 * Adds the Word tracking rule to Studio's workflow analyzer configuration for project models. This
 * happens only when the host API reports the WorkflowAnalyzerV17 feature.
 * ApiRegistrationBase.Initialize checks CanPerformRegistration first and then calls
 * PerformRegistration.
 */
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Analyzer.Models;
using UiPath.Word.Activities.Design.Rules;

namespace UiPath.Word.Activities.Design.ApiRegistration
{
    internal class AnalyzerConfigurationApiRegistration : ApiRegistrationBase
    {
        #region Public Methods

        public override bool CanPerformRegistration(IWorkflowDesignApi api) => api?.HasFeature(Studio.Activities.Api.Features.V17.WorkflowAnalyzerV17) == true;
        #endregion

        #region Protected Methods

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            // The feature check is repeated here because the base Initialize still calls
            // PerformRegistration when CanPerformRegistration throws.
            if (api?.HasFeature(Studio.Activities.Api.Features.V17.WorkflowAnalyzerV17) != true)
            {
                return;
            }

            api.WorkflowAnalyzerConfigService.AddMetadata<IProjectModel>(WordTrackingRule.Get());
        }

        #endregion
    }
}
