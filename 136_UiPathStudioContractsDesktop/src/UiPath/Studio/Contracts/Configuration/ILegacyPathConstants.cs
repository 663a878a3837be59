namespace UiPath.Studio.Contracts.Configuration
{
    /// <summary>
    /// Where the studio kept its files before they moved to the places of IPathConstants; the
    /// migration services copy them from here.
    /// </summary>
    public interface ILegacyPathConstants
    {
        string SettingsFilePath { get; }

        string UsageHistoryFilePath { get; }

        string PluginsFolder { get; }

        string FavoriteActivitiesXml { get; }

        string RecentActivitiesXml { get; }
    }
}
