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

    public class Theme
    {
        public ThemeTypes ThemeType { get; set; }
    }

    public static class ThemeExtensions
    {
        public static bool IsDarkTheme(this Theme theme) => theme?.ThemeType == ThemeTypes.Dark;
    }
}
