using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Used to get the settings between app domains
    /// </summary>
    /// <typeparam name="TSettingType">Type of setting</typeparam>
    public interface ICrossDomainSettingsProvider<TSettingType>
    {
        /// <summary>
        /// Get the settings in another app domain
        /// </summary>
        TSettingType CurrentSettings { get; }

        /// <summary>
        /// Event triggered when settings are changed
        /// </summary>
        event EventHandler<TSettingType> SettingsChanged;

        /// <summary>
        /// Change the settings
        /// </summary>
        void ChangeSettings(TSettingType viewOptions);
    }
}
