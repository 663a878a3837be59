/*
 * Wraps a lazily created driver-extensions service so callers can ask whether an extension is
 * installed, install it, or be prompted to upgrade it. Each public method first checks that driver
 * extensions are available at all, returning null or false when not. It then creates the
 * underlying service on first use and hands off to a private worker. Every status query and
 * install goes through the per-user installation scope. Failures from the underlying service are
 * swallowed and come back as null, Unavailable or false rather than as exceptions. Extension types
 * are translated to the loader's own enum before any call.
 */
using UiPath.Semantic.Activities.Extensions;
using System.Reflection;
using System.Windows;

using UiPath.ClipboardAI.Services.Contracts;
using UiPath.DriverExtensions.Loader;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Models;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

using IExtensionStatus = UiPath.DriverExtensions.Loader.IExtensionStatus;
using ExtensionType = UiPath.UIAutomationNext.Enums.ExtensionType;

namespace UiPath.ClipboardAI.Services;

internal class DriverExtensionInstallerService : IDriverExtensionInstallerService
{
    private readonly IWindowService _windowService;
    private readonly ITelemetryService _telemetryService;
    private readonly IExternalPackagesService _externalPackagesService;
    private readonly IOperationModeService _operationModeService;
    private readonly ITaggedLogger _logger;
    /// <summary>
    /// Not readonly because EnsureDriverExtensionsService creates it on first use. If creation
    /// yields null it stays null, and later calls then throw inside the guarded helpers and are
    /// reported as null or false.
    /// </summary>
    private IDriverExtensionsService _driverExtensionsService;
    /// <summary>
    /// Extension types already offered an upgrade during this instance's lifetime. An entry here
    /// suppresses any further upgrade prompt for that type.
    /// </summary>
    private readonly HashSet<ExtensionType> _doNotShowAgain = new HashSet<ExtensionType>();

    public DriverExtensionInstallerService(
        ITelemetryService telemetryService,
        IWindowService windowService,
        IExternalPackagesService externalPackagesService,
        IOperationModeService operationModeService,
        ITaggedLoggerFactory factory)
    {
        _telemetryService = telemetryService;
        _windowService = windowService;
        _externalPackagesService = externalPackagesService;
        _operationModeService = operationModeService;
        _logger = factory.Create<DriverExtensionInstallerService>();
    }

    /// <summary>
    /// When set, this factory is used instead of DriverExtensionsServiceFactory. Its result is cast
    /// with as, so an object that does not implement IDriverExtensionsService leaves the service
    /// null.
    /// </summary>
    public Func<object> CreateServiceFunc { get; set; }

    public bool IsAvailable => _externalPackagesService.IsDriverExtensionsAvailable;

    /// <summary>
    /// Returns null when driver extensions are unavailable. Otherwise it returns true for both
    /// Installed and Integrated statuses, and false for Unavailable.
    /// </summary>
    public async Task<bool?> IsExtensionInstalledAsync(ExtensionType extensionType)
    {
        if (!_externalPackagesService.IsDriverExtensionsAvailable)
        {
            return null;
        }

        EnsureDriverExtensionsService();

        return await IsExtensionInstalledInternalAsync(extensionType);
    }

    public async Task<ExtensionInstallationStatus?> GetExtensionInstallationStatusAsync(ExtensionType extensionType)
    {
        if (!_externalPackagesService.IsDriverExtensionsAvailable)
        {
            return null;
        }

        EnsureDriverExtensionsService();

        return await GetExtensionInstallationStatusInternalAsync(extensionType);
    }

    public async Task<bool> InstallExtensionAsync(ExtensionType extensionType, bool isUpgrade = false)
    {
        if (!_externalPackagesService.IsDriverExtensionsAvailable)
        {
            return false;
        }

        EnsureDriverExtensionsService();

        return await InstallExtensionInternalAsync(extensionType, isUpgrade);
    }

    public async Task<bool> UpdateExtensionIfRequiredAsync(ExtensionType extensionType)
    {
        if (!_externalPackagesService.IsDriverExtensionsAvailable)
        {
            return false;
        }

        EnsureDriverExtensionsService();

        return await UpdateExtensionIfRequiredInternalAsync(extensionType);
    }

    /// <summary>
    /// A non-null service is kept for good, but a null result is not cached, so the next call tries
    /// creation again.
    /// </summary>
    private void EnsureDriverExtensionsService()
    {
        if (_driverExtensionsService is not null)
        {
            return;
        }

        if (CreateServiceFunc is not null)
        {
            _driverExtensionsService = CreateServiceFunc() as IDriverExtensionsService;

            return;
        }

        _driverExtensionsService = DriverExtensionsServiceFactory.Create(_operationModeService, _windowService, _logger);
    }

    private async Task<bool> IsExtensionInstalledInternalAsync(ExtensionType extensionType)
    {
        // Integrated counts as installed here. Only Unavailable yields false, and Unavailable also
        // covers a failed status lookup.
        return (await GetExtensionInstallationStatusInternalAsync(extensionType)) !=
               ExtensionInstallationStatus.Unavailable;
    }

    private async Task<ExtensionInstallationStatus> GetExtensionInstallationStatusInternalAsync(
        ExtensionType extensionType)
    {
        return ToExtensionInstallationStatus(await GetExtensionStatusAsync(extensionType));
    }

    /// <summary>
    /// Catches everything, including the NotImplementedException thrown for an unmapped extension
    /// type. It returns null, so callers see Unavailable or skip the upgrade check.
    /// </summary>
    private async Task<IExtensionStatus> GetExtensionStatusAsync(ExtensionType extensionType)
    {
        try
        {
            var installationStatus =
                await _driverExtensionsService.GetInstallationStatusAsync(InstallationScope.PerUser);
            var driverExtensionType = ToDriverExtensionType(extensionType);

            // The status map may be null, in which case the indexer is skipped and null is
            // returned.
            return installationStatus?[driverExtensionType];
        }
        catch
        {
            return null;
        }
    }

    private async Task<bool> InstallExtensionInternalAsync(ExtensionType extensionType, bool isUpgrade)
    {
        try
        {
            var extensionsHandler = GetExtensionsHandler();
            if (extensionsHandler is not null)
            {
                var driverExtensionType = ToDriverExtensionType(extensionType);
                var installResult = await extensionsHandler.InstallExtensionAsync(driverExtensionType);

                // Telemetry is sent fire-and-forget through the discard, so the install result is
                // returned without waiting for it. isUpgrade is forwarded with the result.
                _ = _telemetryService.SendInstallExtensionAsync(extensionType.ToString(), installResult, isUpgrade);

                return installResult;
            }
        }
        catch (Exception exception)
        {
            _logger.Exception(exception);
        }

        // Reached when no handler could be obtained or the install threw. Only exceptions from the
        // install path are logged; a failed handler lookup is silent.
        return false;
    }

    /// <summary>
    /// Prompts at most once per extension type, and only when the loader reports that the installed
    /// extension can be upgraded.
    /// </summary>
    private async Task<bool> UpdateExtensionIfRequiredInternalAsync(ExtensionType extensionType)
    {
        if (_doNotShowAgain.Contains(extensionType))
        {
            return false;
        }

        // A null status means the lookup failed or the type was not reported. It returns false
        // without marking the type, so a later call checks again.
        var extensionStatus = await GetExtensionStatusAsync(extensionType);
        if (extensionStatus is null)
        {
            return false;
        }

        if (extensionStatus.CanBeUpgraded)
        {
            // The type is marked before any version check or prompt. Declining the prompt, or
            // either version gate below returning early, therefore still suppresses future prompts
            // for this type.
            _doNotShowAgain.Add(extensionType);

            // An unparseable or missing installed version becomes 0.0, which passes the 23.4 check
            // below.
            if (!System.Version.TryParse(extensionStatus.InstalledVersion, out var extensionInstalledVersion))
            {
                extensionInstalledVersion = new System.Version();
            }

            // Installed versions at or above 23.4 are never prompted. For example, 23.10.1 returns
            // false here, while 22.10.3 goes on to the comparison with the loader version.
            if (System.Version.TryParse("23.4", out var excelMissingVersion) &&
                extensionInstalledVersion >= excelMissingVersion)
            {
                return false;
            }

            // The loader assembly's version is the target the installed extension is compared
            // against, and its first three parts appear in the prompt title.
            var uiPathVersion = GetUiPathVersion();

            // Only a lower major or minor version offers the upgrade; a newer build alone does
            // not.
            if (OfferUpgrade(extensionInstalledVersion, uiPathVersion))
            {
                var messageSettings = new MessageSettings()
                {
                    Icon = MessageBoxImage.Question,
                    Buttons = MessageBoxButton.YesNo,
                    Caption = string.Format(UiPath.ClipboardAI.Properties.UiPath_ClipboardAI.UpdateAvailableTitle, GetBuildVersion(uiPathVersion)),
                    Message = UiPath.ClipboardAI.Properties.UiPath_ClipboardAI.UiPathExtensionUpgradeMessage,
                    ButtonLabels = new string[] { UiPath.ClipboardAI.Properties.UiPath_ClipboardAI.UpdateNow, UiPath.ClipboardAI.Properties.UiPath_ClipboardAI.UpdateOnClose }
                };

                // Only Yes installs. Any other answer leaves the extension as it is, and the type
                // stays in the do-not-show set.
                var result = _windowService.Show(messageSettings);
                if (result == MessageBoxResult.Yes)
                {
                    // Goes through the public method, which re-checks availability, with isUpgrade
                    // passed as true.
                    return await InstallExtensionAsync(extensionType, true);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns null on any failure, including a null service, so InstallExtensionInternalAsync
    /// falls through to false.
    /// </summary>
    private IDriverExtensionsHandler GetExtensionsHandler()
    {
        try
        {
            return _driverExtensionsService.GetExtensionsHandler(InstallationScope.PerUser);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Uses the first install method flagged as installed. MSIX package or Office installs are
    /// Integrated, and any other installed method is Installed. A missing status, a missing method
    /// list or no installed method gives Unavailable.
    /// </summary>
    private static ExtensionInstallationStatus ToExtensionInstallationStatus(IExtensionStatus extensionStatus)
    {
        var installMethod = extensionStatus?.InstallMethods?.FirstOrDefault(f => f.IsInstalled);
        if (installMethod is null)
        {
            return ExtensionInstallationStatus.Unavailable;
        }

        if (installMethod.Name is InstallMethodName.MsixPackage or InstallMethodName.Office)
        {
            return ExtensionInstallationStatus.Integrated;
        }

        return ExtensionInstallationStatus.Installed;
    }

    /// <summary>
    /// Edge and EdgeHtml both map to the loader's Edge. Any other unlisted value throws, and the
    /// status and install helpers catch that exception.
    /// </summary>
    internal static UiPath.DriverExtensions.Loader.ExtensionType ToDriverExtensionType(UiPath.UIAutomationNext.Enums.ExtensionType extension)
    {
        return extension switch
        {
            UiPath.UIAutomationNext.Enums.ExtensionType.Chrome => UiPath.DriverExtensions.Loader.ExtensionType.Chrome,
            UiPath.UIAutomationNext.Enums.ExtensionType.Firefox => UiPath.DriverExtensions.Loader.ExtensionType.Firefox,
            UiPath.UIAutomationNext.Enums.ExtensionType.Edge or
                UiPath.UIAutomationNext.Enums.ExtensionType.EdgeHtml => UiPath.DriverExtensions.Loader.ExtensionType.Edge,
            UiPath.UIAutomationNext.Enums.ExtensionType.Citrix => UiPath.DriverExtensions.Loader.ExtensionType.Citrix,
            UiPath.UIAutomationNext.Enums.ExtensionType.Vdi => UiPath.DriverExtensions.Loader.ExtensionType.Vdi,
            UiPath.UIAutomationNext.Enums.ExtensionType.JavaAccessBridge => UiPath.DriverExtensions.Loader.ExtensionType.JavaAccessBridge,
            UiPath.UIAutomationNext.Enums.ExtensionType.Excel => UiPath.DriverExtensions.Loader.ExtensionType.Excel,

            _ => throw new NotImplementedException($"{extension} not mapped")
        };
    }

    /// <summary>
    /// The version of the assembly that defines IDriverExtensionsHandler is used as the version to
    /// upgrade to.
    /// </summary>
    internal static System.Version GetUiPathVersion()
    {
        return Assembly.GetAssembly(typeof(IDriverExtensionsHandler)).GetName().Version;
    }

    internal static System.Version GetBuildVersion(System.Version v)
    {
        // UiPath short version
        if (v.Revision >= 0)
        {
            if (v.Build >= 0)
            {
                return new System.Version(v.Major, v.Minor, v.Build);
            }

            return v;
        }

        return v;
    }

    /// <summary>
    /// True only when the current version is lower overall and also has a lower major or minor. For
    /// example, 22.10.5 against 23.4.1 is true, and 22.12 against 23.4 is true. 23.4.1 against
    /// 23.4.7 is false, and 24.1 against 23.4 fails the first test.
    /// </summary>
    internal static bool OfferUpgrade(System.Version currentVersion, System.Version newVersion)
    {
        return currentVersion < newVersion && (
            currentVersion.Major < newVersion.Major ||
            currentVersion.Minor < newVersion.Minor);
    }
}
