/*
 * Reads the project's expression language from the workflow design API when the host reports the
 * "ProjectPropertiesV1" feature. It stores the value in a static property and passes its integer
 * form to ArgumentFactoryHelper.
 */
using System;
using System.Diagnostics;
using UiPath.Shared.Activities.Services;
using UiPath.Studio.Activities.Api;

namespace UiPath.Activities.System.ApiRegistration
{
    internal class SyntaxLanguageConfiguration : ApiRegistrationBase
    {
        public static Language SyntaxLanguage { get; private set; }

        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            // A null api or a host without the feature returns false.
            return api != null && api.HasFeature("ProjectPropertiesV1");
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            try
            {
                SyntaxLanguage = (Language)api.ProjectPropertiesService.GetExpressionLanguage();
                ArgumentFactoryHelper.SetProjectLanguage((int)SyntaxLanguage);
            }
            catch (Exception e)
            {
                // The exception is traced and not rethrown; SyntaxLanguage may already hold the
                // new value if the helper call threw.
                Trace.TraceError(e.ToString());
            }
        }
    }
}
