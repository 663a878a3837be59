namespace UiPath.Orchestrator.ResourceCatalog.Ledger
{
    /// <summary>
    /// Ledger event of an entity that has a name.
    /// </summary>
    public abstract class NamedEntityResourceCatalogLedgerEvent<TResxEntity> : ResourceCatalogLedgerEvent<TResxEntity>
    {
        public string? Name { get; set; }
    }
}
