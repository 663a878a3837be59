/*
 * Keeps the workflow design API passed in by the host and uses it to disable and re-enable the
 * host's main window around modal work. Both toggles do nothing unless Init saw the
 * WindowOperationsV2 feature.
 */
using UiPath.Studio.Activities.Api;

namespace UiPath.Form.Utilities
{
    public static class StudioApiHelper
    {
        public static IWorkflowDesignApi WorkflowDesignApi { get; set; }
        public static bool HasWindowOperationsV2 { get; set; }

        public static void Init(object api)
        {
            // A null api, or an object of another type, leaves both properties as they were.
            if (api == null) return;
            if (api is IWorkflowDesignApi value)
            {
                WorkflowDesignApi = value;
                // The flag is only ever set to true here and is never reset.
                if (WorkflowDesignApi.HasFeature("WindowOperationsV2"))
                    HasWindowOperationsV2 = true;
            }
        }

        public static void DisableStudioWindow()
        {
            // Without the feature, DisableStudioWindow and EnableStudioWindow do nothing.
            if (!HasWindowOperationsV2)
                return;

            InternalDisableMainWindow();
        }

        public static void EnableStudioWindow()
        {
            if (!HasWindowOperationsV2)
                return;
            InternalEnableMainWindow();
        }

        private static void InternalDisableMainWindow()
        {
            WorkflowDesignApi?.WindowOperations?.DisableMainWindow();
        }

        private static void InternalEnableMainWindow()
        {
            // Re-enabling runs in a fixed order: minimize, then enable, then restore the main
            // window.
            WorkflowDesignApi?.WindowOperations?.MinimizeMainWindow();
            WorkflowDesignApi?.WindowOperations?.EnableMainWindow();
            WorkflowDesignApi?.WindowOperations?.RestoreMainWindow();
        }
    }
}
