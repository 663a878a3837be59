namespace UiPath.ResourceCatalogService.Web.Api.Configuration
{
    /// <summary>
    /// The service's own settings.
    /// </summary>
    public class ResourceCatalogServiceSettings
    {
        /// <summary>
        /// Whether the ledger's tag events are forwarded to the message bus.
        /// </summary>
        public bool MessageBusForwarderEnabled { get; set; }
    }
}
