namespace UiPath.Kms.Infrastructure
{
    /// <summary>
    /// The service's connection strings, as bound from the settings' ConnectionStrings section.
    /// </summary>
    public class ConnectionStrings
    {
        public string DefaultConnection { get; set; }

        public string ExternalAuditConnection { get; set; }
    }
}
