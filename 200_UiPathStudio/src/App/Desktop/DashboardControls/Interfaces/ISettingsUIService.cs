namespace UiPath.Studio.App.Desktop.DashboardControls.Interfaces
{
    /// <summary>The settings pages: controls are added to a page under a key.</summary>
    public interface ISettingsUIService
    {
        void Register(string location, object viewModel, string key);

        /// <summary>Removes the control registered on the page under the key.</summary>
        void Unregister(string location, string key);
    }

    /// <summary>The settings pages that controls are added to.</summary>
    public static class SettingsLocations
    {
        public const string AdvancedFeaturesPage = "AdvancedFeatures";
        public const string Advanced = "Advanced";
        public const string Dashboard = "Dashboard";
        public const string Design = "Design";
        public const string GeneralProjectSettings = "GeneralProjectSettings";
        public const string Project = "Project";
        public const string StudioSettingsDataCollection = "StudioSettingsDataCollection";
    }
}
