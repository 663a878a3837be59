using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    /// <summary>
    /// One registration with the Studio API: checks that the API offers what it needs, then registers.
    /// </summary>
    internal abstract class ApiRegistrationBase
    {
        public abstract bool CanPerformRegistration(IWorkflowDesignApi api);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract void PerformRegistration(IWorkflowDesignApi api);

        public void Initialize(IWorkflowDesignApi api)
        {
            try
            {
                if (!CanPerformRegistration(api))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return;
            }

            PerformRegistration(api);
        }
    }
}
