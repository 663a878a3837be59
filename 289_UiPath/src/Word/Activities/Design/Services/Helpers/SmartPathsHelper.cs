/*
 * Holds a string expander that Initialize chooses once from the Studio design API. Initialize must
 * run before DesignTimeExpanderFunction is read, because the property is null until then.
 */
using System;
using UiPath.Shared.Activities.Design;
using UiPath.Studio.Activities.Api;

namespace UiPath.Word.Activities.Design.Services.Helpers
{
    public static partial class SmartPathsHelper
    {
        private static IWorkflowDesignApi Api { get; set; }

        public static Func<string, string> DesignTimeExpanderFunction { get; private set; }

        public static void Initialize(IWorkflowDesignApi api)
        {
            Api = api;

            DesignTimeExpanderFunction = GetMainStudioExpanderFunction();
        }

        private static Func<string, string> GetMainStudioExpanderFunction()
        {
            // With a null API, or an API without the feature, the fallback returns its input
            // unchanged.
            if (Api?.HasFeature("DesignTimeExpressionExpanderServiceV1") ?? false)
                return GetExpanderFuncFromApi();

            return input => input;
        }
    }
}
