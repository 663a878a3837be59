/*
 * Collects the inputs for an entities install: a service document string and the names of entities
 * to add and remove. Each value is set by a chainable method that changes and returns this same
 * instance.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Entities.Desktop.Installer.Models;

public sealed class EntitiesInstallConfig
{
    public string ServiceDocument { get; private set; }
    public IReadOnlyCollection<string> NewEntitiesNames { get; private set; }
    public IReadOnlyCollection<string> RemovedEntitiesNames { get; private set; }

    public EntitiesInstallConfig()
    {
        NewEntitiesNames = [];
        RemovedEntitiesNames = [];
    }

    public EntitiesInstallConfig WithServiceDocument(string serviceDocument)
    {
        ServiceDocument = serviceDocument;
        return this;
    }

    public EntitiesInstallConfig WithNewEntities(IReadOnlyCollection<string> newEntitiesNames)
    {
        // A null argument becomes an empty collection, the same default the constructor sets, so
        // neither name list is ever null.
        NewEntitiesNames = newEntitiesNames ?? [];
        return this;
    }

    public EntitiesInstallConfig WithRemovedEntities(IReadOnlyCollection<string> removedEntitiesNames)
    {
        RemovedEntitiesNames = removedEntitiesNames ?? [];
        return this;
    }
}
