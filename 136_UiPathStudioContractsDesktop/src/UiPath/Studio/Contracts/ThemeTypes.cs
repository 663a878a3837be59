namespace UiPath.Studio.Contracts
{
    public enum ThemeTypes
    {
        Light,
        Dark
    }
}
