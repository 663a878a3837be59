namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The studio's experimental features, each under its flag name: whether the flag is
    /// experimental, whether its setting is shown, and whether the user turned it on.
    /// </summary>
    public interface IExperimentalFeaturesService
    {
        bool IsExperimental(string flagName);

        bool IsVisible(string flagName);

        bool IsSettingEnabled(string flagName);
    }

    /// <summary>Asks the user to restart the studio, with the reason given.</summary>
    public interface IRestartService
    {
        void ShowRestartDialog(string message);
    }
}
