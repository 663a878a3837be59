/*
 * Persists the visual theme name in AgentSettings and applies it by pointing the application's
 * first merged resource dictionary at the matching theme file.
 */
using System;
using System.Windows;

namespace UiPath.Agent.Utilities
{
    class VisualThemesService : IVisualThemesService
    {
        public VisualThemes VisualTheme
        {
            get
            {
                // If the stored name does not parse, theme keeps the enum's default value.
                Enum.TryParse(AgentSettings.VisualTheme, out VisualThemes theme);
                return theme;
            }
            set
            {
                // Saves and re-applies only when the name actually changes.
                if (value.ToString() != AgentSettings.VisualTheme)
                {
                    AgentSettings.SaveVisualTheme(value.ToString());
                    ApplyTheme();
                }
            }
        }

        public void ApplyTheme()
        {
            string visualTheme = VisualTheme.ToString();
            // High contrast mode forces the Standard theme file but leaves the saved setting
            // unchanged.
            if (SystemParameters.HighContrast)
            {
                visualTheme = "Standard";
            }
            Application.Current.Resources.MergedDictionaries[0].Source = new Uri($"Resources/Themes/{visualTheme}.xaml", UriKind.Relative);
        }
    }
}
