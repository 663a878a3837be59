/*
 * Reads the project's expression language at registration and stores it in a static property. It
 * then passes the language's integer value to two ArgumentFactoryHelper classes. This requires the
 * ProjectPropertiesV1 feature, and any exception during reading or passing it on is logged rather
 * than rethrown.
 */
using System;
using System.Diagnostics;
using UiPath.Shared.Activities.Services;
using UiPath.Studio.Activities.Api;

namespace UiPath.Activities.System.Design.ApiRegistration
{
    internal class SyntaxLanguageConfiguration : ApiRegistrationBase
    {
        /// <summary>
        /// Because the property is static, the last successful registration sets it for every
        /// reader in the process. Until then it holds the default value of Language.
        /// </summary>
        public static Language SyntaxLanguage { get; private set; }

        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api != null
                && api.HasFeature("ProjectPropertiesV1");
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            try
            {
                // If this read throws, neither helper is updated and the catch below only traces
                // the error.
                SyntaxLanguage = (Language)api.ProjectPropertiesService.GetExpressionLanguage();
                ArgumentFactoryHelper.SetProjectLanguage((int)SyntaxLanguage);
                Obsolete.Activities.Design.Shared.Services.ArgumentFactoryHelper.SetProjectLanguage((int)SyntaxLanguage);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }
    }
}
