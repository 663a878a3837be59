namespace UiPath.TestManagementHub.XrayServer.Connector.Properties;

/// <summary>
/// The texts of the connection form, read from Resources.resx.
/// </summary>
internal static class Resources
{
    private static readonly global::System.Resources.ResourceManager ResourceManager = new("UiPath.TestManagementHub.XrayServer.Connector.Properties.Resources", typeof(Resources).Assembly);

    internal static string ConfigFormApiKey => ResourceManager.GetString(nameof(ConfigFormApiKey));
    internal static string ConfigFormPassword => ResourceManager.GetString(nameof(ConfigFormPassword));
    internal static string ConfigFormProjectKey => ResourceManager.GetString(nameof(ConfigFormProjectKey));
    internal static string ConfigFormServerUrl => ResourceManager.GetString(nameof(ConfigFormServerUrl));
    internal static string ConfigFormUsername => ResourceManager.GetString(nameof(ConfigFormUsername));
    internal static string ConfigFormWebUrl => ResourceManager.GetString(nameof(ConfigFormWebUrl));
}
