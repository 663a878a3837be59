// Stand-in for the driver extensions library, which checks and installs the browser, Java and
// remote-desktop extensions through the product's extension setup program. That setup program and
// the browsers it configures are not on this machine, so this is a plain stand-in: every extension
// reads as not installed and unavailable, an install or uninstall answers false and tells the user
// interface (unless silent) and the log why; default install methods are kept in memory, and a
// status serialized as JSON (the shape of InstallationStatus below) can be read back.
using System.Text.Json;
using System.Text.Json.Serialization;
using TelemetryClient.Contracts;

namespace UiPath.DriverExtensions
{
    public enum ExtensionType
    {
        Chrome,
        Firefox,
        Edge,
        Java,
        Silverlight,
        CitrixClient,
        RdpClient,
        VMwareClient,
        AmazonWorkspacesClient,
        Citrix,
        Vdi,
        JavaAccessBridge,
        Excel,
    }

    public enum InstallationScope
    {
        User,
        Admin,
        AdminMSI,
        PerUser,
    }

    public enum InstallMethodName
    {
        None,
        Default,
        PolicyOffline,
        PolicyOnline,
        ManualPerMachine,
        ManualPerUser,
        NativeHostOnly,
        Machine,
        User,
        MsixPackage,
        Office,
    }

    public interface IDriverExtensionsLogger
    {
        void Log(string message);
    }

    public interface IDriverExtensionsUserInterface
    {
        bool EnableCompletionMessages { get; }

        string ShowMessage(DriverExtensionsMessage message);
    }

    /// <summary>
    /// The settings that the older constructor of the service takes.
    /// </summary>
    public interface IDriverExtensionsConstants
    {
        bool EnableUiPathCommonDeployment { get; }

        string UiPathCommonDirectory { get; }

        string InstallerName { get; }
    }

    public class DriverExtensionsMessage
    {
        public string Buttons { get; set; }

        public string Id { get; set; }

        public string Text { get; set; }

        public string Icon { get; set; }
    }

    public class Warning
    {
        public string Title { get; set; }

        public string Text { get; set; }
    }

    public class InstallMethod
    {
        public InstallMethodName Name { get; set; }

        public string LocalizedName { get; set; }

        public string LocalizedDescription { get; set; }

        public bool IsInstalled { get; set; }

        public string InstallCommand { get; set; }

        public bool CanInstall { get; set; }

        public string InstallDisabledReason { get; set; }

        public string UninstallCommand { get; set; }

        public bool CanUninstall { get; set; }

        public string UninstallDisabledReason { get; set; }

        public bool NeedsAdminRights { get; set; }
    }

    public class ExtensionStatus
    {
        public bool IsInstalled { get; set; }

        public string InstallCommand { get; set; } = "";

        public string UninstallCommand { get; set; } = "";

        public bool CanInstallExtension { get; set; }

        public bool CanUninstallExtension { get; set; }

        public string InstallDisabledReason { get; set; } = "";

        public string UninstallDisabledReason { get; set; } = "";

        public bool NeedsAdminRights { get; set; }

        public List<InstallMethod> InstallMethods { get; set; } = new();

        public List<Warning> Warnings { get; set; } = new();

        public string InstalledVersion { get; set; } = "";

        public List<string> ProductReferences { get; set; } = new();

        public string CleanupExtensionsForProductCommand { get; set; } = "";
    }

    public class InstallationStatus
    {
        private static readonly JsonSerializerOptions s_jsonOptions = new() { Converters = { new JsonStringEnumConverter() } };

        public Dictionary<ExtensionType, ExtensionStatus> Extensions { get; set; } = new();

        public string CleanupExtensionsForProductCommand { get; set; } = "";

        public ExtensionStatus this[ExtensionType extensionType]
            => Extensions.TryGetValue(extensionType, out var status) ? status : null;

        [JsonIgnore]
        public IEnumerable<ExtensionType> ExtensionTypes => Extensions.Keys;

        public static InstallationStatus FromJson(string json) => JsonSerializer.Deserialize<InstallationStatus>(json, s_jsonOptions);
    }

    public class DriverExtensionsServiceConfig
    {
        public string UiPathCommonDirectory { get; set; }

        public string InstallerName { get; set; }

        public bool EnableUiPathCommonDeployment { get; set; }

        public bool IsSilent { get; set; }

        public string Language { get; set; }

        public bool EnableCompletionMessages { get; set; }

        public Func<DriverExtensionsMessage, string> ShowMessageFunc { get; set; }

        public Action<string> LogFunc { get; set; }

        public ITelemetryClient TelemetryClient { get; set; }
    }

    public interface IDriverExtensionsHandler
    {
        InstallationStatus InstallationStatus { get; }

        void SetDefaultInstallMethod(ExtensionType extensionType, InstallMethodName methodName);

        bool InstallExtension(ExtensionType extensionType, InstallMethodName methodName);

        bool UninstallExtension(ExtensionType extensionType);

        void CleanupExtensionsForProduct();

        Task<bool> InstallExtensionAsync(ExtensionType extensionType, InstallMethodName methodName);

        Task<bool> UninstallExtensionAsync(ExtensionType extensionType);

        Task CleanupExtensionsForProductAsync();
    }

    public interface IDriverExtensionsService
    {
        bool IsSilent { get; }

        string Language { get; }

        InstallationStatus GetInstallationStatus(InstallationScope installationScope);

        Task<InstallationStatus> GetInstallationStatusAsync(InstallationScope installationScope);

        IDriverExtensionsHandler GetExtensionsHandler(InstallationScope installationScope);

        Task<IDriverExtensionsHandler> GetExtensionsHandlerAsync(InstallationScope installationScope);

        IDriverExtensionsHandler GetExtensionsHandlerFromJson(string statusJson);
    }

    public class DriverExtensionsServiceFactory
    {
        public IDriverExtensionsService Build(DriverExtensionsServiceConfig config) => new DriverExtensionsService(config);
    }

    public class DriverExtensionsService : IDriverExtensionsService
    {
        internal const string SetupNotAvailable = "The extension setup program is not available on this machine.";

        private readonly Func<DriverExtensionsMessage, string> _showMessage;
        private readonly Action<string> _log;

        public DriverExtensionsService(DriverExtensionsServiceConfig config)
        {
            IsSilent = config.IsSilent;
            Language = config.Language;
            _showMessage = config.ShowMessageFunc;
            _log = config.LogFunc;
        }

        /// <summary>
        /// The older constructor; the loader passes null for the two arguments after the telemetry
        /// client, and nothing here says what they are.
        /// </summary>
        public DriverExtensionsService(
            IDriverExtensionsConstants constants,
            IDriverExtensionsUserInterface userInterface,
            IDriverExtensionsLogger logger,
            bool isSilent,
            ITelemetryClient telemetryClient,
            object argument6,
            object argument7,
            string language)
        {
            IsSilent = isSilent;
            Language = language;
            _showMessage = userInterface == null ? null : userInterface.ShowMessage;
            _log = logger == null ? null : logger.Log;
        }

        public bool IsSilent { get; }

        public string Language { get; }

        public InstallationStatus GetInstallationStatus(InstallationScope installationScope)
        {
            var status = new InstallationStatus();
            foreach (var extensionType in (ExtensionType[])Enum.GetValues(typeof(ExtensionType)))
            {
                status.Extensions[extensionType] = new ExtensionStatus
                {
                    InstallDisabledReason = SetupNotAvailable,
                    UninstallDisabledReason = SetupNotAvailable,
                    NeedsAdminRights = installationScope != InstallationScope.User,
                };
            }

            return status;
        }

        public Task<InstallationStatus> GetInstallationStatusAsync(InstallationScope installationScope)
            => Task.FromResult(GetInstallationStatus(installationScope));

        public IDriverExtensionsHandler GetExtensionsHandler(InstallationScope installationScope)
            => new DriverExtensionsHandler(this, GetInstallationStatus(installationScope));

        public Task<IDriverExtensionsHandler> GetExtensionsHandlerAsync(InstallationScope installationScope)
            => Task.FromResult(GetExtensionsHandler(installationScope));

        public IDriverExtensionsHandler GetExtensionsHandlerFromJson(string statusJson)
            => new DriverExtensionsHandler(this, InstallationStatus.FromJson(statusJson));

        internal bool Refuse(string operation, ExtensionType extensionType)
        {
            var text = $"{operation} {extensionType}: {SetupNotAvailable}";
            _log?.Invoke(text);
            if (!IsSilent)
            {
                _showMessage?.Invoke(new DriverExtensionsMessage { Id = operation, Text = text, Buttons = "OK", Icon = "Error" });
            }

            return false;
        }

        private class DriverExtensionsHandler : IDriverExtensionsHandler
        {
            private readonly DriverExtensionsService _service;
            private readonly Dictionary<ExtensionType, InstallMethodName> _defaultMethods = new();

            public DriverExtensionsHandler(DriverExtensionsService service, InstallationStatus status)
            {
                _service = service;
                InstallationStatus = status;
            }

            public InstallationStatus InstallationStatus { get; }

            public void SetDefaultInstallMethod(ExtensionType extensionType, InstallMethodName methodName)
                => _defaultMethods[extensionType] = methodName;

            public bool InstallExtension(ExtensionType extensionType, InstallMethodName methodName)
            {
                if (methodName == InstallMethodName.None && !_defaultMethods.TryGetValue(extensionType, out methodName))
                {
                    methodName = InstallMethodName.Default;
                }

                return _service.Refuse($"Install ({methodName})", extensionType);
            }

            public bool UninstallExtension(ExtensionType extensionType) => _service.Refuse("Uninstall", extensionType);

            public void CleanupExtensionsForProduct() => _service._log?.Invoke($"Cleanup: {SetupNotAvailable}");

            public Task<bool> InstallExtensionAsync(ExtensionType extensionType, InstallMethodName methodName)
                => Task.FromResult(InstallExtension(extensionType, methodName));

            public Task<bool> UninstallExtensionAsync(ExtensionType extensionType) => Task.FromResult(UninstallExtension(extensionType));

            public Task CleanupExtensionsForProductAsync()
            {
                CleanupExtensionsForProduct();
                return Task.CompletedTask;
            }
        }
    }
}
