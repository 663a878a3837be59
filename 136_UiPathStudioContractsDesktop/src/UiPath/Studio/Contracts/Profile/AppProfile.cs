namespace UiPath.Studio.Contracts.Profile
{
    /// <summary>
    /// The application's profiles; a profile's key is its name here (see <see cref="ProfileKeys"/>).
    /// </summary>
    public enum AppProfile
    {
        Console,
        Development,
        Business,
        StudioPro
    }
}
