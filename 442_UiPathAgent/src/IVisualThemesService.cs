/*
 * Declares a service that holds the current visual theme and applies it.
 */
namespace UiPath.Agent
{
    public interface IVisualThemesService
    {
        VisualThemes VisualTheme { get; set; }

        void ApplyTheme();
    }
}
