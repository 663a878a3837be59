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

        /// <summary>The profile's name as it is shown.</summary>
        string DisplayName { get; }

        /// <summary>Whether users pick the profile themselves.</summary>
        bool IsUserSelectable { get; }

        /// <summary>The flag's value, the user's own setting left aside with <paramref name="ignoreUserSettings"/>.</summary>
        bool GetFlag(string flagName, bool ignoreUserSettings);

        /// <summary>The values the profile lists under the key (none when it lists none).</summary>
        System.Collections.Generic.IEnumerable<string> GetValues(string key);
    }
}
