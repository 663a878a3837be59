namespace UiPath.TorvaVio.WPF.Theme
{
    /// <summary>
    /// The color theme of the windows: the name of each member is the theme's name.
    /// </summary>
    public enum ApplicationTheme
    {
        Light,
        Dark
    }
}
