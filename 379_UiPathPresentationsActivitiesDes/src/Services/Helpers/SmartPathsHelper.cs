using System;
using UiPath.Activities.Contracts;
using UiPath.Api;
using UiPath.Studio.Activities.Api;

namespace UiPath.Presentations.Activities.Design.Services.Helpers
{
    public static partial class SmartPathsHelper
    {
        /// <summary>
        /// Must run before DesignTimeExpanderFunction is read, since the property stays null until
        /// then.
        /// </summary>
        public static void Initialize(IWorkflowDesignApi api)
        {
            Api = api;
            DesignTimeExpanderFunction = GetMainStudioExpanderFunction();
        }

        public static Func<string, string> DesignTimeExpanderFunction { get; private set; }

        private static IWorkflowDesignApi? Api { get; set; }

        /// <summary>
        /// Return a function that is capable to expand each variable or argument existent in the targeted string to obtain absolute path
        /// </summary>
        private static Func<string, string> GetMainStudioExpanderFunction()
        {
            // Falls back to identity when the design API lacks the expression expander feature.
            return Api is IHasFeature api && api.HasFeature("DesignTimeExpressionExpanderServiceV1")
                ? GetExpanderFuncFromApi()
                : (input => input);
        }
    }
}
