/*
 * Keeps the Studio API received at registration and, on request, returns Studio's main window
 * handle when the WindowOperationsV1 feature is present.
 */
using System;
using System.Runtime.CompilerServices;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    internal class WindowOperationsApiRegistration : ApiRegistrationBase
    {
        private IWorkflowDesignApi _workflowDesignApi;

        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return true;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            _workflowDesignApi = api;
        }

        public bool TryGetMainWindow(out IntPtr mainWindowHandle)
        {
            // Returns true whenever the feature exists, even when the service is null and the
            // handle comes back as IntPtr.Zero.
            if (_workflowDesignApi?.HasFeature("WindowOperationsV1") == true)
            {
                mainWindowHandle = GetMainWindowFromApi();
                return true;
            }

            mainWindowHandle = IntPtr.Zero;
            return false;
        }

        /// <summary>
        /// NoInlining keeps the WindowOperations access in its own method, so the JIT compiles it
        /// only when it is called after the feature check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IntPtr GetMainWindowFromApi()
        {
            var windowOperationsService = _workflowDesignApi.WindowOperations;
            if (windowOperationsService == null)
            {
                return IntPtr.Zero;
            }
            return windowOperationsService.GetMainWindowHandle();
        }
    }
}
