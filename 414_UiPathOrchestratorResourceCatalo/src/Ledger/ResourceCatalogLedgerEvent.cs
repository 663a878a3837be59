using System;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Orchestrator.ResourceCatalog.Ledger
{
    /// <summary>
    /// Ledger entry of a change that the resource catalog takes in: its entity id is the entity's
    /// key and its custom data is the catalog's model of the entity.
    /// </summary>
    public abstract class ResourceCatalogLedgerEvent<TResxEntity> : ILedgerEntity
    {
        public string Topic { get; set; }
        public Guid AccountKey { get; set; }
        public Guid EntityKey { get; set; }

        public abstract string GetEntityName();

        public abstract TResxEntity BuildResxEntity();

        public string GetEntityId() => EntityKey.ToString();

        public object GetCustomData() => BuildResxEntity();
    }
}
