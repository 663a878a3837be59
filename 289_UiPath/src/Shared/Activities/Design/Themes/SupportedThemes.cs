/*
 * Lists the theme names Light and Dark as string constants.
 */
namespace UiPath.Shared.Activities.Design.Themes
{
    internal static class SupportedThemes
    {
        public const string Light = "Light";

        public const string Dark = "Dark";
    }
}
