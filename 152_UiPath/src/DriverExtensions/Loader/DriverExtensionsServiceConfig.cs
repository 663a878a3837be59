namespace UiPath.DriverExtensions.Loader
{
    using System.IO;
    using TelemetryClient.Contracts;
    using UiPath.Driver.Shared.Logger;

    /// <summary>
    /// Represents the configuration for the Driver Extensions Service.
    /// </summary>
    public class DriverExtensionsServiceConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DriverExtensionsServiceConfig"/> class.
        /// </summary>
        /// <param name="driverExtensionsDirectory">Sets the driver extensions directory.</param>
        /// <param name="setupExtensionsDirectory">The setup extensions directory.</param>
        /// <param name="installerName">The installer name.</param>
        public DriverExtensionsServiceConfig(
            string driverExtensionsDirectory,
            string setupExtensionsDirectory,
            string installerName)
        {
            this.DriverExtensionsDirectory = driverExtensionsDirectory;
            this.SetupExtensionsDirectory = setupExtensionsDirectory;
            this.InstallerName = installerName;
        }

        /// <summary>
        /// Gets or sets directory that contains the UiPath.DriverExtensions.dll.
        /// </summary>
        public string DriverExtensionsDirectory { get; set; }

        /// <summary>
        /// Gets or sets directory that contains the UiPath.SetupExtensions.dll.
        /// </summary>
        /// <remarks>Usually this directory is either a UiPath installation directory or, for setups that are not provisionned by the product, a temp
        ///          directory.When this directory is the UiPath installation, you must provide the whole path to the installation directory.
        ///          For instance C:\Program Files (x86)\UiPath\Studio.When it is a temporary directory, you must provide the whole path
        ///          to the WebNative direcory that the installer has provisisionned for UPLLAB, UPLLAU extensions.For instance, C:\Users\&lt;user&gt;\AppData\Local\Temp\.net\DriverExtensionsSetup\qvpqj2an.uw3\LocalResources\WebNative. </remarks>
        public string SetupExtensionsDirectory { get; set; }

        /// <summary>
        /// Gets or sets when EnableUiPathCommonDeployment is true, you must instantiate and pass the Installer name acceptable as installer identifier
        /// for provisionning assets in %localappdata%.UiPath.Common.For instance Studio.When EnableUiPathCommonDeployment is false, it
        /// is possible to pass an empty string.In this case, only DriverExtensionsDirectory and SetupExtensionsDirectory are taken into account.
        /// </summary>
        public string InstallerName { get; set; }

        /// <summary>
        /// Gets or sets when true, during a production setup, the UiPath Common extensions manifest is copied by the installer inside
        /// "%localappdata%.UiPath.Common".When this parameter is true, you set the "CommonExtensionsPath" environment variable to value "LocalPackages".
        /// Since this variable is not set, you must pass true to EnableUiPathCommonDeployment.When it is allready set (operator case), pass false to EnableUiPathCommonDeployment.
        /// This will instruct us to query extensions in "LocalAppData.UiPath.Common".For this mode, the manifeset will provision products/extensions
        /// under %localappdata%.UiPath.Common.[installerName].Where installerName is the value passed to InstallerName.
        /// it is crucial that the name provided at runtime matches the name specified during the provisioning process.
        /// </summary>
        public bool EnableUiPathCommonDeployment { get; set; } = true;

        /// <summary>
        /// Gets or sets optional. When unset, uses the default language of the current user.
        /// </summary>
        public string? Language { get; set; }

        /// <summary>
        /// Gets or sets optional. When unset, default is silent mode off.
        /// </summary>
        public bool IsSilent { get; set; }

        /// <summary>
        /// Gets or sets optional. All models should display completion messages.
        /// Only specific models (e.g. Studio, Robot) should not display completion messages.
        /// They set this field to false.
        /// </summary>
        public bool EnableCompletionMessages { get; set; } = true;

        /// <summary>
        /// Gets or sets optional. Allows the UI component to expose / handle messages.
        /// When unset, the standard output and default dialog window will be used.
        /// </summary>
        public IDriverExtensionsUserInterface? UserInterface { get; set; }

        /// <summary>
        /// Gets or sets optional. Allows the logging component to be used. When unset, the console application logger shall be used.
        /// </summary>
        public IDriverExtensionsLogger? Logger { get; set; }

        /// <summary>
        /// Gets or sets optional. Allows the telemetry component to be used. When unset, the <see cref="TelemetryClient"/> is created with the default config file.
        /// </summary>
        public ITelemetryClient? TelemetryClient { get; set; }

        /// <summary>
        /// The checks run in order and stop at the first failure, so only one warning is logged. An
        /// empty InstallerName is rejected only when common deployment is on, as the property
        /// documentation allows it when common deployment is off.
        /// </summary>
        internal bool IsValid()
        {
            // Directory.Exists returns false for a null or empty path, so unset directories fail
            // here without throwing.
            if (!Directory.Exists(this.DriverExtensionsDirectory))
            {
                Log.Warning($"The configuration does not contain a valid {nameof(this.DriverExtensionsDirectory)}: {this.DriverExtensionsDirectory}");
                return false;
            }

            if (!Directory.Exists(this.SetupExtensionsDirectory))
            {
                Log.Warning($"The configuration does not contain a valid {nameof(this.SetupExtensionsDirectory)}: {this.SetupExtensionsDirectory}");
                return false;
            }

            if (this.EnableUiPathCommonDeployment && string.IsNullOrEmpty(this.InstallerName))
            {
                Log.Warning($"The configuration does not contain a valid {nameof(this.InstallerName)}: {this.InstallerName}");
                return false;
            }

            return true;
        }
    }
}
