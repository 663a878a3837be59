namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The application's theme.
    /// </summary>
    public interface IThemeService
    {
        Theme CurrentTheme { get; }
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
