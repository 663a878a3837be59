/*
 * Adds a toggle for the enhanced expression text box experimental flag to the advanced features
 * settings page, but only when the experimental features service reports that flag as both
 * experimental and visible. Each time the toggle initializes, its checked state is read from the
 * service. Flipping it writes the flag into the ExperimentalFeaturesSettings dictionary through
 * the settings service, tracks an enable or disable analytics action, and shows a restart dialog.
 * The toggle only appears after RegisterExperimentalFeature has been called on a constructed
 * instance.
 */
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.App.Desktop.DashboardControls;
using UiPath.Studio.App.Desktop.DashboardControls.Interfaces;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Shared.Settings;

namespace UiPath.Studio.Shell
{
    public class ExpressionTextBoxEnhancementsFeatures : IExpressionTextBoxEnhancementsFeatures
    {
        /// <summary>
        /// The same key is used to query the experimental features service and to write the
        /// settings dictionary, so the toggle reads back the entry it writes.
        /// </summary>
        private const string EtbEnhancementsFlagName = "UseEnhancedExpressionTextBox";
        /// <summary>
        /// Key under which the toggle view model is registered with the settings UI; the name is
        /// public, so other code can refer to this registration.
        /// </summary>
        public const string EtbEhnancementsSettingsKey = "EtbEnhancementsExperimentalKey";


        private readonly IExperimentalFeaturesService _experimentalFeaturesService;

        private readonly IResourceIconsService _resourceIconsService;
        private readonly ICommandFactory _commandFactory;
        private readonly ISettingsService _settingsService;
        private readonly IAnalyticsProvider _analyticsProvider;
        private readonly ISettingsUIService _settingsUIService;
        private readonly IRestartService _restartService;


        public ExpressionTextBoxEnhancementsFeatures(
            IExperimentalFeaturesService experimentalFeaturesService,
            IResourceIconsService resourceIconsService,
            ICommandFactory commandFactory,
            ISettingsService settingsService,
            IAnalyticsProvider analyticsProvider,
            ISettingsUIService settingsUIService,
            IRestartService restartService)
        {
            _experimentalFeaturesService = experimentalFeaturesService;
            _resourceIconsService = resourceIconsService;

            _commandFactory = commandFactory;
            _settingsService = settingsService;
            _analyticsProvider = analyticsProvider;
            _settingsUIService = settingsUIService;
            _restartService = restartService;
        }

        public void RegisterExperimentalFeature()
        {
            // If either check is false, no view model is built and nothing is registered, so the
            // page shows no toggle.
            if (!_experimentalFeaturesService.IsExperimental(EtbEnhancementsFlagName) || !_experimentalFeaturesService.IsVisible(EtbEnhancementsFlagName))
                return;

            var viewModelEtbEnhancements = new DashboardVerticalToggleSwitchViewModel()
            {
                Label = LocalizationResources.strings.EnableEtbEnhancementsLabel,
                Description = LocalizationResources.strings.EtbEnhancementsSettingDescription,
                InitializeCommand = _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(viewModel =>
                {
                    // The state is read afresh whenever the initialize command runs, not cached in
                    // this class, so it reflects the current setting.
                    viewModel.IsChecked = AreEtbEnhancementsEnabledValue();
                }),
                IsEnabled = true,
                CheckedText = UiPath.Studio.App.Desktop.LocalizationResources.strings.ToggleButton_EnableText,
                UncheckedText = UiPath.Studio.App.Desktop.LocalizationResources.strings.ToggleButton_DisableText,
                Icon = _resourceIconsService.GetDrawingImageFromKey("SaveForLaterIcon"),
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(isChecked =>
                {
                    // The change is applied inside a callback that the settings service runs on
                    // its ExperimentalFeaturesSettings object, not on a copy held here.
                    _settingsService.SetInSettingObject<ExperimentalFeaturesSettings>(s =>
                    {
                        SetEtbEnhancementsEnabled(s, isChecked);
                    });

                    var action = isChecked ? "EnableEtbEnhancements" : "DisableEtbEnhancements";
                    _analyticsProvider.TrackAction(action);

                    var message = isChecked ? LocalizationResources.strings.EtbEnhancements_EnabledMessage : LocalizationResources.strings.EtbEnhancements_DisabledMessage;
                    // The enabled or disabled message and the restart text are joined directly
                    // with no separator, so any spacing must come from the resource strings.
                    _restartService.ShowRestartDialog(message + UiPath.Studio.App.Desktop.LocalizationResources.strings.RestartStudio_Message);
                })
            };

            var viewModel = viewModelEtbEnhancements;
            // The view model is registered on the advanced features page under
            // EtbEhnancementsSettingsKey.
            _settingsUIService.Register(SettingsLocations.AdvancedFeaturesPage, viewModel, EtbEhnancementsSettingsKey);
        }

        private void SetEtbEnhancementsEnabled(ExperimentalFeaturesSettings experimentalFeaturesSettings, bool newValue)
        {
            // The indexer assignment adds the entry if it is missing and overwrites it otherwise,
            // so repeated toggles never throw for a duplicate key.
            experimentalFeaturesSettings.ExperimentalFeaturesDictionary[EtbEnhancementsFlagName] = newValue;
        }

        private bool AreEtbEnhancementsEnabledValue()
        {
            // Reads through the service rather than the dictionary, so the result depends on how
            // the service interprets the stored entry.
            return _experimentalFeaturesService.IsSettingEnabled(EtbEnhancementsFlagName);
        }
    }
}
