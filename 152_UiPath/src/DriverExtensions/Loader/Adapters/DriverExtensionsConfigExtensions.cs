/*
 * Translates the loader's config into the loaded assembly's config type. Plain settings are copied
 * field by field, and the user-interface and logger objects are turned into delegates. A null
 * interface gives a null delegate instead of a wrapper.
 */
namespace UiPath.DriverExtensions.Loader.Adapters
{
    internal static class DriverExtensionsConfigExtensions
    {
        public static DriverExtensions.DriverExtensionsServiceConfig ToDriverExtensions(this DriverExtensionsServiceConfig config)
        {
            return new DriverExtensions.DriverExtensionsServiceConfig
            {
                UiPathCommonDirectory = config.SetupExtensionsDirectory,
                InstallerName = config.InstallerName,
                EnableUiPathCommonDeployment = config.EnableUiPathCommonDeployment,
                IsSilent = config.IsSilent,
                Language = config.Language,
                EnableCompletionMessages= config.EnableCompletionMessages,
                ShowMessageFunc = CreateShowMessageFunc(config.UserInterface),
                LogFunc = CreateLogFunc(config.Logger),
                TelemetryClient = config.TelemetryClient
            };
        }

        internal static Func<DriverExtensions.DriverExtensionsMessage, string> CreateShowMessageFunc(
            IDriverExtensionsUserInterface userInterface)
        {
            if (userInterface == null)
            {
                return null;
            }
            // Each message is adapted to the loader's message interface, and the string the UI
            // returns becomes the delegate's result.
            return message => userInterface.ShowMessage(message.Adapt());
        }

        internal static Action<string> CreateLogFunc(IDriverExtensionsLogger logger)
        {
            if (logger == null)
            {
                return null;
            }
            return message => logger.Log(message);
        }
    }
}
