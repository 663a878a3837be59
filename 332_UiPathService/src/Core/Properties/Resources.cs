using System.Globalization;
using System.Resources;

namespace UiPath.Service.Core.Properties
{
    /// <summary>
    /// The robot service's messages, from Resources.resx: plain English texts.
    /// </summary>
    public static class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.Service.Core.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string Robot_LocalLicenseMissing => ResourceManager.GetString("Robot_LocalLicenseMissing", Culture);

        public static string Robot_InvalidSmartCardUsage => ResourceManager.GetString("Robot_InvalidSmartCardUsage", Culture);

        public static string Robot_FailedInstallPackage => ResourceManager.GetString("Robot_FailedInstallPackage", Culture);

        public static string OrchestratorController_CannotAuthOffline => ResourceManager.GetString("OrchestratorController_CannotAuthOffline", Culture);

        public static string OrchestratorController_TokenAuthUnavailable => ResourceManager.GetString("OrchestratorController_TokenAuthUnavailable", Culture);

        public static string UserOperations_JobsRunning => ResourceManager.GetString("UserOperations_JobsRunning", Culture);

        public static string InteractiveCloud_DisabledTenant => ResourceManager.GetString("InteractiveCloud_DisabledTenant", Culture);

        public static string SignInRequired => ResourceManager.GetString("SignInRequired", Culture);

        public static string InteractiveConnectNotSupported => ResourceManager.GetString("InteractiveConnectNotSupported", Culture);

        public static string InvalidServiceUrl => ResourceManager.GetString("InvalidServiceUrl", Culture);

        public static string ProcessService_ProcessNotInstalled => ResourceManager.GetString("ProcessService_ProcessNotInstalled", Culture);
    }
}
