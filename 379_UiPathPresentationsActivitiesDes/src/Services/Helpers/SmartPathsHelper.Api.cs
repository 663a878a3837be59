using System;
using System.Runtime.CompilerServices;
using UiPath.Studio.Activities.Api;

namespace UiPath.Presentations.Activities.Design.Services.Helpers
{
    public static partial class SmartPathsHelper
    {
        /// <summary>
        /// The host's expander of design-time expressions. Kept out of line so that the service's type is
        /// loaded only after the feature check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Func<string, string> GetExpanderFuncFromApi() => Api.DesignTimeExpressionExpanderService.ExpandString;
    }
}
