/*
 * Holds the chosen theme and the UI culture string.
 */
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.WPF
{
    internal sealed class UserSettings
    {
        public ApplicationTheme Theme { get; set; }
        public string UiCulture { get; set; }
    }
}
