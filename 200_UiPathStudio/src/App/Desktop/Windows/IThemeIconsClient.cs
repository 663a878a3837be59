namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>
    /// Marks a window that shows the theme's icons, so the window factory adds the icon dictionary
    /// of the current theme to its resources.
    /// </summary>
    public interface IThemeIconsClient
    {
    }
}
