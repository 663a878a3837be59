namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// Whether the service runs joined to the platform, and so whether its licensing applies.
/// </summary>
public static class PlatformConfigurationExtensions
{
    public static bool IsPlatformIntegrationEnabled(this PlatformConfiguration configuration)
        => configuration.CloudEnabled || configuration.IntegrationEnabled;

    /// <summary>
    /// Licensing applies whenever the platform is joined; the licence addresses are then required.
    /// </summary>
    public static bool IsPlatformLicensingEnabled(this PlatformConfiguration configuration)
        => configuration.IsPlatformIntegrationEnabled();

    /// <summary>
    /// Joined to the platform, requests come through its gateway, which forwards the account and
    /// tenant.
    /// </summary>
    public static bool IsGatewayEnabled(this PlatformConfiguration configuration)
        => configuration.IsPlatformIntegrationEnabled();
}
