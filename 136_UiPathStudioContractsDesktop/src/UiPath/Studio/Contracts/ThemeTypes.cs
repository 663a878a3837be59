namespace UiPath.Studio.Contracts
{
    public enum ThemeTypes
    {
        Light,
        Dark,
        /// <summary>The earlier dark theme.</summary>
        DarkLegacy
    }
}
