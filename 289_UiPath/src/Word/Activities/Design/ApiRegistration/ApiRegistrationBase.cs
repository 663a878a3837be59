/*
 * Base class for optional Studio API registrations. Initialize asks the subclass whether the host
 * API supports it, then runs the subclass's registration. If that capability check throws, the
 * exception is traced and registration still proceeds. Subclasses therefore have to cope with an
 * API that lacks their features.
 */
using System;
using System.Runtime.CompilerServices;
using UiPath.Studio.Activities.Api;

namespace UiPath.Word.Activities.Design.ApiRegistration
{
    internal abstract class ApiRegistrationBase
    {
        #region Public Methods

        public abstract bool CanPerformRegistration(IWorkflowDesignApi api);

        #endregion

        #region Protected Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract void PerformRegistration(IWorkflowDesignApi api);

        #endregion

        #region Public Methods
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
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }

            PerformRegistration(api);
        }

        #endregion
    }
}
