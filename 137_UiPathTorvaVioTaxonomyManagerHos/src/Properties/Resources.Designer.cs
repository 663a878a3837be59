namespace UiPath.TorvaVio.TaxonomyManager.Host.Local.Properties
{
    class Resources : UiPath_TorvaVio_TaxonomyManager_Host_Local
    {
    }
}
