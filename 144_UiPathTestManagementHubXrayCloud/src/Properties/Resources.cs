namespace UiPath.TestManagementHub.XrayCloud.Connector.Properties;

/// <summary>
/// The texts of the connection form, read from Resources.resx.
/// </summary>
internal static class Resources
{
    private static readonly global::System.Resources.ResourceManager ResourceManager = new("UiPath.TestManagementHub.XrayCloud.Connector.Properties.Resources", typeof(Resources).Assembly);

    internal static string ConfigFormApiKey => ResourceManager.GetString(nameof(ConfigFormApiKey));
    internal static string ConfigFormApiToken => ResourceManager.GetString(nameof(ConfigFormApiToken));
    internal static string ConfigFormClientId => ResourceManager.GetString(nameof(ConfigFormClientId));
    internal static string ConfigFormClientSecret => ResourceManager.GetString(nameof(ConfigFormClientSecret));
    internal static string ConfigFormProjectKey => ResourceManager.GetString(nameof(ConfigFormProjectKey));
    internal static string ConfigFormServerUrl => ResourceManager.GetString(nameof(ConfigFormServerUrl));
    internal static string ConfigFormUsername => ResourceManager.GetString(nameof(ConfigFormUsername));
    internal static string ConfigFormWebUrl => ResourceManager.GetString(nameof(ConfigFormWebUrl));
}
