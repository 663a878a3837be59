using System.Threading.Tasks;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Exceptions;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Models;

namespace UiPath.ClipboardAI.ViewModels.Settings;

/// <summary>
/// Settings tab for the general options: launch on Windows start, the data mapper, the extract
/// table shortcut, keeping the toolbar open and the auto-update channel. Edits stay local until
/// SaveAsync writes them to the user settings and the registry.
/// </summary>
internal class GeneralTabViewModel : BaseTabViewModel
{
    private readonly bool _isIntegratedApp;
    private readonly IWindowsRegistryService _windowsRegistryService;
    private readonly ApplicationStartupData _appData;
    private readonly IWindowService _windowService;
    private readonly ITelemetryService _telemetryService;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IConfigService _configService;
    private readonly IAutoUpdateManager _autoUpdateManager;
    private readonly bool _savedLaunchOnWindowsStart;
    private bool _launchOnWindowsStart;
    private bool _alwaysShowDataMapper;
    private bool _enableExtractTable;
    private bool _keepToolbarOpen;
    private AutoUpdateChannel _autoUpdateChannel;

    public GeneralTabViewModel(
        bool isIntegratedApp,
        IWindowsRegistryService windowsRegistryService,
        ApplicationStartupData appData,
        IWindowService windowService,
        ITelemetryService telemetryService,
        IUserSettingsProvider userSettingsProvider,
        IConfigService configService,
        IAutoUpdateManager autoUpdateManager)
    {
        _isIntegratedApp = isIntegratedApp;
        _windowsRegistryService = windowsRegistryService;
        _appData = appData;
        _windowService = windowService;
        _telemetryService = telemetryService;
        _userSettingsProvider = userSettingsProvider;
        _configService = configService;
        _autoUpdateManager = autoUpdateManager;
        var settings = userSettingsProvider.UserSettings;
        _savedLaunchOnWindowsStart = !isIntegratedApp && windowsRegistryService.IsApplicationRegisteredForWindowsStartup(appData.ApplicationName, appData.Path);
        _launchOnWindowsStart = _savedLaunchOnWindowsStart;
        _alwaysShowDataMapper = settings.AlwaysShowDataMapper;
        _enableExtractTable = settings.EnableExtractTable;
        _keepToolbarOpen = settings.KeepToolbarOpen;
        _autoUpdateChannel = settings.AutoUpdateChannel;
        PropertyChanged += (_, _) => NotifyChanged();
    }

    public override int Id => (int)SettingsTab.General;
    public override string Header => UiPath_ClipboardAI.General;

    /// <summary>
    /// The integrated app is started by its host, so it offers neither Windows start nor updates.
    /// </summary>
    public bool ShowLaunchOnWindowsStart => !_isIntegratedApp;
    public bool ShowAutoUpdate => !_isIntegratedApp;
    public string CurrentVersion => _autoUpdateManager.CurrentVersion;

    public bool LaunchOnWindowsStart
    {
        get => _launchOnWindowsStart;
        set => SetIfChanged(value, ref _launchOnWindowsStart);
    }

    public bool AlwaysShowDataMapper
    {
        get => _alwaysShowDataMapper;
        set => SetIfChanged(value, ref _alwaysShowDataMapper);
    }

    public bool EnableExtractTable
    {
        get => _enableExtractTable;
        set => SetIfChanged(value, ref _enableExtractTable);
    }

    public bool KeepToolbarOpen
    {
        get => _keepToolbarOpen;
        set => SetIfChanged(value, ref _keepToolbarOpen);
    }

    public AutoUpdateChannel AutoUpdateChannel
    {
        get => _autoUpdateChannel;
        set => SetIfChanged(value, ref _autoUpdateChannel);
    }

    public override bool HasChanges
    {
        get
        {
            var settings = _userSettingsProvider.UserSettings;
            return LaunchOnWindowsStart != _savedLaunchOnWindowsStart ||
                AlwaysShowDataMapper != settings.AlwaysShowDataMapper ||
                EnableExtractTable != settings.EnableExtractTable ||
                KeepToolbarOpen != settings.KeepToolbarOpen ||
                AutoUpdateChannel != settings.AutoUpdateChannel;
        }
    }

    public override bool IsValid() => true;

    public override async Task SaveAsync()
    {
        if (LaunchOnWindowsStart != _savedLaunchOnWindowsStart)
        {
            try
            {
                if (LaunchOnWindowsStart)
                    _windowsRegistryService.RegisterApplicationForWindowsStartup(_appData.ApplicationName, _appData.Path);
                else
                    _windowsRegistryService.UnregisterApplicationFromWindowsStartup(_appData.ApplicationName);
            }
            catch (WindowsStartupRegistrationFailedException)
            {
                _windowService.ShowError(LaunchOnWindowsStart
                    ? UiPath_ClipboardAI.UnableToRegisterApplicationForWindowsStartup
                    : UiPath_ClipboardAI.UnableToUnregisterApplicationFromWindowsStartup);
            }
        }

        await _userSettingsProvider.UpdateAsync(s =>
        {
            s.AlwaysShowDataMapper = AlwaysShowDataMapper;
            s.EnableExtractTable = EnableExtractTable;
            s.KeepToolbarOpen = KeepToolbarOpen;
            s.AutoUpdateChannel = AutoUpdateChannel;
        });
    }
}
