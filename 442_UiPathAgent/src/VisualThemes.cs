/*
 * Lists the visual themes a user can choose: light or dark.
 */
namespace UiPath.Agent
{
    public enum VisualThemes
    {
        Light,
        Dark
    }
}
