using System;
using System.Configuration;

namespace UiPath.Terminal.Host.Properties
{
    /// <summary>
    /// The host's settings, read from the program's .config file; IdleTimeAutoClose is how long
    /// the host may go without a call before it closes itself.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [DefaultSettingValue("00:05:00")]
        public TimeSpan IdleTimeAutoClose => (TimeSpan)this[nameof(IdleTimeAutoClose)];
    }
}
