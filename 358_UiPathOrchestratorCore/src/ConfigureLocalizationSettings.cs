/*
 * Fills LocalizationSettings from three keyed lookups: localization on by default, debug mode off
 * by default, and an enabled-languages list.
 */
using Abp.Dependency;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Localization;

namespace UiPath.Orchestrator.Core
{
    public class ConfigureLocalizationSettings : IConfigureOptions<LocalizationSettings>
    {
        private readonly ISettingsProvider _settingsProvider;

        public ConfigureLocalizationSettings(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public void Configure(LocalizationSettings options)
        {
            options.Enabled = _settingsProvider.GetBool("Localization.Enabled", true);
            options.DebugEnabled = _settingsProvider.GetBool("Localization.Debug.Enabled", false);
            // The list is kept as one comma-separated string. The default names twelve culture
            // codes, and the value is not split or checked here.
            options.EnabledLanguages = _settingsProvider.Get("Languages.Enabled", "en,ja,de,es,es-MX,fr,ko,pt,pt-BR,ru,tr,zh-CN");
        }
    }
}
