/*
 * Converts between the DriverExtensions library and this loader. The Adapt overloads wrap library
 * objects in loader adapter types. ToDriverExtensions goes the other way, wrapping the loader's
 * logger and user interface for the library. ToDriverExtensionsConstants builds the library
 * constants from the loader configuration. Each call creates a new wrapper, so adapting the same
 * object twice gives two distinct instances. The returned adapters forward to the wrapped object
 * rather than copying it.
 */
namespace UiPath.DriverExtensions.Loader.Adapters
{
    using TelemetryClient.Contracts;
    using UiPath.Driver.Shared.Logger;
    using UiPath.DriverExtensions.Loader.Adapters.Status;

    /// <summary>
    /// Set of extensions to help mapping objects from DriverExtensions project into this project's types, via Adapter pattern.
    /// </summary>
    internal static class AdapterExtensions
    {
        public static DriverExtensionsServiceAdapter Adapt(this DriverExtensions.IDriverExtensionsService adaptee)
        {
            return new DriverExtensionsServiceAdapter(adaptee);
        }

        public static DriverExtensionsHandlerAdapter Adapt(this DriverExtensions.IDriverExtensionsHandler adaptee)
        {
            return new DriverExtensionsHandlerAdapter(adaptee);
        }

        public static DriverExtensionsMessageAdapter Adapt(this DriverExtensions.DriverExtensionsMessage adaptee)
        {
            return new DriverExtensionsMessageAdapter(adaptee);
        }

        public static ExtensionStatusAdapter Adapt(this DriverExtensions.ExtensionStatus adaptee)
        {
            return new ExtensionStatusAdapter(adaptee);
        }

        public static InstallationStatusAdapter Adapt(this DriverExtensions.InstallationStatus adaptee)
        {
            return new InstallationStatusAdapter(adaptee);
        }

        /// <summary>
        /// Returns the interface, not the concrete adapter type, as the Warning overload does too.
        /// </summary>
        public static IInstallMethod Adapt(this DriverExtensions.InstallMethod adaptee)
        {
            return new InstallMethodAdapter(adaptee);
        }

        public static IWarning Adapt(this DriverExtensions.Warning adaptee)
        {
            return new WarningAdapter(adaptee);
        }

        /// <summary>
        /// Only three settings are carried over, and SetupExtensionsDirectory becomes
        /// UiPathCommonDirectory. Language, IsSilent, the logger and the other optional settings do
        /// not reach the constants.
        /// </summary>
        public static IDriverExtensionsConstants ToDriverExtensionsConstants(this DriverExtensionsServiceConfig config)
        {
            return new DriverExtensionsServiceConstants()
            {
                UiPathCommonDirectory = config.SetupExtensionsDirectory,
                InstallerName = config.InstallerName,
                EnableUiPathCommonDeployment = config.EnableUiPathCommonDeployment,
            };
        }

        public static DriverExtensionsLoggerAdapter ToDriverExtensions(this IDriverExtensionsLogger adaptee)
        {
            return new DriverExtensionsLoggerAdapter(adaptee);
        }

        /// <summary>
        /// The flag is stored on the adapter and exposed through its EnableCompletionMessages
        /// property.
        /// </summary>
        public static DriverExtensionsUserInterfaceAdapter ToDriverExtensions(this IDriverExtensionsUserInterface adaptee, bool enableCompletionMessages)
        {
            return new DriverExtensionsUserInterfaceAdapter(adaptee, enableCompletionMessages);
        }
    }
}
