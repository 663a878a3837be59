namespace UiPath.Orchestrator.ResourceCatalog.Client
{
    public interface IResourceCatalogServiceClientFactory
    {
        IResourceCatalogServiceClient GetClient(ClientInfo clientInfo);
    }
}
