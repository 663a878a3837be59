/*
 * Records the project's expression language once Studio reports the ProjectPropertiesV1 feature,
 * and exposes it to the rest of the assembly through IProjectProperties.
 */
using UiPath.Shared.Activities.Services;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    internal interface IProjectProperties
    {
        Language ExpressionLanguage { get; }
    }

    internal class ProjectPropertiesApiRegistration : ApiRegistrationBase, IProjectProperties
    {
        public Language ExpressionLanguage { get; private set; }

        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api?.HasFeature("ProjectPropertiesV1") == true;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            // Any result other than CSharp becomes VisualBasic, and that includes a null api or a
            // null service.
            ExpressionLanguage = api?.ProjectPropertiesService?.GetExpressionLanguage() == global::UiPath.Studio.Activities.Api.ExpressionLanguage.CSharp ? Language.CSharp : Language.VisualBasic;
        }
    }
}
