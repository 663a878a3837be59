namespace UiPath.Studio.Contracts.Profile
{
    /// <summary>
    /// The studio profile in use and its feature flags.
    /// </summary>
    public interface IProfile
    {
        /// <summary>The profile's key, as the services name the product.</summary>
        string ProfileKey { get; }

        /// <summary>Whether the profile can be used on this machine.</summary>
        bool IsAvailable { get; }

        /// <summary>Whether the named feature flag is on for this profile.</summary>
        bool GetFlag(string flagName);
    }
}
