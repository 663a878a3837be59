namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The colours that the terminal panel takes: those of the studio's theme, or always light or
    /// dark.
    /// </summary>
    public enum TerminalThemePreference
    {
        FollowStudio,
        Light,
        Dark,
    }
}
