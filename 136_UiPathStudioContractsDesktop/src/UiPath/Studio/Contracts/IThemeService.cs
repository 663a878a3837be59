namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The application's theme.
    /// </summary>
    public interface IThemeService
    {
        Theme CurrentTheme { get; }
    }

    /// <summary>The theme's resources that a process of its own loads: where the theme's icons are.</summary>
    public interface IThemeResourceService
    {
        string GetIconsUri();
    }

    /// <summary>The application's theme; it is handed to the plug-in's own domain, so it is serializable.</summary>
    [System.Serializable]
    public class Theme
    {
        public ThemeTypes ThemeType { get; set; }

        /// <summary>The key the theme's resources are known by.</summary>
        public string ThemeKey { get; set; }

        /// <summary>The colour of the theme's icons, as a colour text (such as "#FF1E1E1E").</summary>
        public string IconColor { get; set; }
    }

    public static class ThemeExtensions
    {
        public static bool IsDarkTheme(this Theme theme) => theme?.ThemeType == ThemeTypes.Dark;

        public static ThemeTypes GetCurrentThemeType(this IThemeService themeService) => themeService.CurrentTheme?.ThemeType ?? default;
    }
}
