/*
 * Holds WPF pack URIs to the regex builder's classic and dark theme color dictionaries.
 */
namespace UiPath.Shared.RegexBuilder
{
    public static class Theme
    {
        /// <summary>
        /// As const strings, these are copied into calling assemblies at compile time, so a path
        /// change needs those assemblies rebuilt.
        /// </summary>
        public const string _pathToRegexClassicThemeResources = "pack://application:,,,/UiPath.Shared.RegexBuilder;component/RegexResources/Themes/ClassicThemeColors.xaml";
        public const string _pathToRegexDarkThemeResources = "pack://application:,,,/UiPath.Shared.RegexBuilder;component/RegexResources/Themes/DarkThemeColors.xaml";
    }

}
