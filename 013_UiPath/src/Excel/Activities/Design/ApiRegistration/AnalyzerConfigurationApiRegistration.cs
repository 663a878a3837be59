using UiPath.Excel.Activities.Design.Rules;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    /// <summary>
    /// Adds the package's analyzer rules to the studio's workflow analyzer, where the host has one.
    /// </summary>
    internal class AnalyzerConfigurationApiRegistration : ApiRegistrationBase
    {
        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api?.WorkflowAnalyzerConfigService != null;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            RegisterAnalyzerConfiguration.Initialize(api);
        }
    }
}
