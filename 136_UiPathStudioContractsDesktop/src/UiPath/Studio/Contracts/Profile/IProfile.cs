namespace UiPath.Studio.Contracts.Profile
{
    /// <summary>
    /// The profile the product runs in, with its feature flags.
    /// </summary>
    public interface IProfile
    {
        bool GetFlag(string name);
    }
}
