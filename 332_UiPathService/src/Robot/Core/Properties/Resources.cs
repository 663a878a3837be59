using System.Globalization;
using System.Resources;

namespace UiPath.Robot.Core.Properties
{
    /// <summary>
    /// The robot's job messages, from Resources.resx: plain English texts.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.Robot.Core.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string Robot_CantStartExecutor => ResourceManager.GetString("Robot_CantStartExecutor", Culture);

        internal static string Robot_CantFindJob => ResourceManager.GetString("Robot_CantFindJob", Culture);

        internal static string Robot_StartJobFailedShutdown => ResourceManager.GetString("Robot_StartJobFailedShutdown", Culture);

        internal static string Robot_CancelJobFailedShutdown => ResourceManager.GetString("Robot_CancelJobFailedShutdown", Culture);

        internal static string Robot_ShutdownInProgress => ResourceManager.GetString("Robot_ShutdownInProgress", Culture);

        internal static string Robot_CannotPerformAction_RunningProcesses => ResourceManager.GetString("Robot_CannotPerformAction_RunningProcesses", Culture);

        internal static string Robot_OrchestratorAlreadyConnected => ResourceManager.GetString("Robot_OrchestratorAlreadyConnected", Culture);

        internal static string ClientCredentialNotSupported => ResourceManager.GetString("ClientCredentialNotSupported", Culture);

        internal static string Robot_ConnectToOrchestratorWhileJobRunning => ResourceManager.GetString("Robot_ConnectToOrchestratorWhileJobRunning", Culture);

        internal static string OrchestratorController_FlushLogsNotConnected => ResourceManager.GetString("OrchestratorController_FlushLogsNotConnected", Culture);
    }
}
