using System;
using System.Diagnostics;
using UiPath.Studio.Activities.Api;

namespace UiPath.Activities.System.ApiRegistration
{
    internal abstract class ApiRegistrationBase
    {
        /// <summary>
        /// A failed capability check is logged, and registration is then skipped.
        /// </summary>
        public void Initialize(IWorkflowDesignApi api)
        {
            try
            {
                if (!CanPerformRegistration(api))
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return;
            }

            // PerformRegistration is not wrapped here, so its exceptions reach the caller.
            PerformRegistration(api);
        }

        public abstract bool CanPerformRegistration(IWorkflowDesignApi api);

        protected abstract void PerformRegistration(IWorkflowDesignApi api);
    }
}
