namespace UiPath.Orchestrator.ResourceCatalog.Client
{
    /// <summary>
    /// Address of the resource catalog service. The template may hold "{accountId}", replaced by
    /// the account a client is made for; empty means the service is not deployed.
    /// </summary>
    public class ResourceCatalogServiceApiConfig
    {
        public string ServiceUrlTemplate { get; set; }
    }
}
