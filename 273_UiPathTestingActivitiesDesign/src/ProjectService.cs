/*
 * Reads the project's expression language from the Studio design API and passes it to
 * ArgumentFactoryHelper, tracing the error message instead of throwing if the lookup fails.
 */
using System;
using System.Diagnostics;
using UiPath.Studio.Activities.Api;
using UiPath.Shared.Activities.Services;

namespace UiPath.Testing.Activities.Design
{
    internal static class ProjectService
    {
        public static void Initialize(object api)
        {
            // Any other object, including null, is silently ignored.
            if (!(api is IWorkflowDesignApi designApi)) return;

            try
            {
                ArgumentFactoryHelper.SetProjectLanguage(designApi.ProjectPropertiesService.GetExpressionLanguage());
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
        }
    }
}
