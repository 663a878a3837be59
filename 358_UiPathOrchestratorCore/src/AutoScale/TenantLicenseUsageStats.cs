namespace UiPath.Orchestrator.Core.AutoScale
{
    /// <summary>
    /// A tenant's runtime licences by kind, as the database counts them.
    /// </summary>
    public class TenantLicenseUsageStats
    {
        public LicenseUsageStats Unattended { get; set; } = new LicenseUsageStats();

        public LicenseUsageStats NonProduction { get; set; } = new LicenseUsageStats();

        public LicenseUsageStats Headless { get; set; } = new LicenseUsageStats();

        public LicenseUsageStats TestAutomation { get; set; } = new LicenseUsageStats();
    }

    /// <summary>
    /// The licences of one kind that are not in use.
    /// </summary>
    public class LicenseUsageStats
    {
        public long Available { get; set; }
    }
}
