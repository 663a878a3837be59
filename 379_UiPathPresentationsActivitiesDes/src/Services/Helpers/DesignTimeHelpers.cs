/*
 * Holds process-wide design-time settings. Initialise sets them, and later code reads them.
 */
using UiPath.Shared.Activities.Services;
using UiPath.Studio.Activities.Api;

namespace UiPath.Presentations.Activities.Design.Services.Helpers
{
    internal static class DesignTimeHelpers
    {
        internal static string Profile { get; private set; }

        internal static Language ExpressionLanguage { get; private set; }

        internal static void Initialise(string profile, IWorkflowDesignApi workflowDesignApi = null)
        {
            Profile = profile;
            // If the design API, its project properties service or the returned language is null,
            // the default value of Language is used.
            ExpressionLanguage = (Language?)workflowDesignApi?.ProjectPropertiesService?.GetExpressionLanguage() ?? default(Language);
        }
    }
}
