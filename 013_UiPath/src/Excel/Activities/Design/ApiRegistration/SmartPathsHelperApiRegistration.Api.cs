using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    internal partial class SmartPathsHelperApiRegistration
    {
        /// <summary>
        /// The host's expander (feature DesignTimeExpressionExpanderServiceV1); as with the reflected one, an
        /// expansion error is traced and the input comes back unchanged. Out of line so the service member is
        /// touched only after the feature check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Func<string, string> GetExpanderFuncFromApi(IWorkflowDesignApi api)
        {
            var expander = api.DesignTimeExpressionExpanderService;
            if (expander == null)
            {
                return input => input;
            }

            return input =>
            {
                try
                {
                    return expander.ExpandString(input);
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                    return input;
                }
            };
        }
    }
}
