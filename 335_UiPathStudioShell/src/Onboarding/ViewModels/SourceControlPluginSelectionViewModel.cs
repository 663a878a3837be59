using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.Desktop.Resources;
using UiPath.Studio.App.Desktop.Utilities.Drawing;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Core.Plugins;
using UiPath.Studio.Core.Plugins.Interfaces;
using UiPath.Studio.Core.Profile;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Studio.Shell.Profile;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public sealed class SourceControlPluginSelectionViewModel : MultiSelectViewModel, ISourceControlPluginSelectionViewModel, ICreatePageControl
    {
        private readonly IPluginRepository _pluginRepository;
        private readonly PluginScanner.Factory _pluginScannerFactory;
        private readonly IProfileConfigurationService _profileConfigurationService;
        private readonly IStudioProfileKeyResolver _studioProfileKeyResolver;

        public SourceControlPluginSelectionViewModel(
            IPluginRepository pluginRepository,
            PluginScanner.Factory pluginScannerFactory,
            IProfileConfigurationService profileConfigurationService,
            IStudioProfileKeyResolver studioProfileKeyResolver, 
            IMessageBoxService messageBoxService, 
            IShellLicenseService shellLicenseService, 
            ITelemetryProvider telemetryProvider,
            ICachedLicenseService cachedLicenseService)
            : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            _pluginRepository = pluginRepository;
            _pluginScannerFactory = pluginScannerFactory;
            _profileConfigurationService = profileConfigurationService;
            _studioProfileKeyResolver = studioProfileKeyResolver;
        }

        public override Task Initialize()
        {
            LargeText = strings.ConfigureSourceControlWizardTitle;
            SmallText = strings.ConfigureSourceControlWizardComment;
            IsNextVisible = true;

            if (Parent?.CurrentMode.HasFlag(OnboardingMode.FirstRun) == true)
            {
                foreach (var button in Buttons)
                {
                    button.IsSelected = true;
                }

                OnNavigateNextRequestedChanged(EventArgs.Empty);
            }

            return Task.CompletedTask;
        }

        public override bool CanGetNextPage()
        {
            return true;
        }

        public override Task<bool> TryNavigateAway()
        {
            foreach (var button in Buttons)
            {
                _pluginRepository.SetPluginActive(button.Key, button.IsSelected);
            }

            try
            {
                var saved = _pluginRepository.Save();
                _telemetryProvider.FireEvent("SourceControlSelection",
                    ("SourceControlSelectionList",
                        Buttons.Where(p => p.IsSelected).Select(p => p.LargeText).ToArray()),
                    ("SourceControlSelectionChanged", saved));
            }
            catch (Exception ex)
            {
                ex.Trace("Failed to save plugin selection in SourceControlPluginSelectionViewModel");
            }            

            return Task.FromResult(true);
        }

        public IPageControl CreatePage()
        {
            if (!ScanPlugins())
            {
                return null;
            }

            InitializePluginList();

            return HookPage(new SourceControlPluginSelectionPage(), this);
        }

        [Conditional("DEBUG")]
        void AssertProfileAvailable()
        {
#if DEBUG
            if (_profileConfigurationService.AvailableProfiles != null && !_profileConfigurationService.AvailableProfiles.Any())
            {
                ExceptionMethods.Fail("Profile configuration service is not loaded");
            }
#endif
        }

        void InitializePluginList()
        {
            using (var eventScope = _telemetryProvider.CreateTelemetryOperationScope("InitializePluginList"))
            {
                Buttons.Clear();
                foreach (var metadata in _pluginRepository.GetAvailablePlugins().Where(s => s.Category == "SourceControl" && s.UiMetadata != null))
                {
                    var uiMetadata = metadata.UiMetadata;
                    var viewModel = new SelectButtonViewModel
                    {
                        LargeText = uiMetadata.DisplayName,
                        SmallText = uiMetadata.Description,
                        IsSelected = _pluginRepository.IsPluginActive(metadata.Key),
                        Key = metadata.Key
                    };

                    try
                    {
                        var iconPackage = uiMetadata.GetIconDictionaryPackUri?.Invoke(0);

                        if (iconPackage != null)
                        {
                            var resourceLocator = new ResourceLocator(new Uri(iconPackage));
                            viewModel.ResolvedIcon = resourceLocator.GetFromKey<System.Windows.Media.DrawingBrush>("PluginManagerListIcon")?.ToFrozenDrawingImage();
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Trace("Fail to resolve icon for plugin " + metadata.FileName);
                    }

                    Buttons.Add(viewModel);
                }
            }
        }

        bool ScanPlugins()
        {
            using (var eventScope = _telemetryProvider.CreateTelemetryOperationScope("ScanPlugins"))
            {
                var profileKey = _studioProfileKeyResolver.GetActiveProfileKey(_cachedLicenseService.License);

                if (profileKey == null)
                {
                    Trace.TraceError("Abort source control plugin page: no profile available");
                    return false;
                }

                var profile = _profileConfigurationService.AvailableProfiles?.FirstOrDefault(p => p.ProfileKey == profileKey);

                if (profile == null)
                {
                    Trace.TraceError("Abort source control plugin page: application error, profile key does not match any available profile");
                    return false;
                }

                var profileFilter = new PluginFilter(profile);

                if (!profileFilter.ShouldLoad("SourceControl"))
                {
                    Trace.TraceInformation("Abort source control plugin page: source control disabled for the current profile");
                    return false;
                }

                try
                {
                    var pluginScanner = _pluginScannerFactory.Invoke(profile);
                    var scannerResult = pluginScanner.GetPlugins();
                    _pluginRepository.SetAvailablePlugins(scannerResult.Select(s => s.Metadata).ToList());
                }
                catch (Exception ex)
                {
                    ex.Trace("Abort source control plugin page: plugin scanner exception");
                    return false;
                }

                return true;
            }
        }
    }
}
