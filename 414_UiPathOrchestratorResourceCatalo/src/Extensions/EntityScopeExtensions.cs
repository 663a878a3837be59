/*
 * Converts the business-event entity scope into the resource catalog client's scope enum.
 */
using System;
using UiPath.Orchestrator.Application.BusinessEvents;
using ModelEntityScope = UiPath.ResourceCatalogService.Client.Models.EntityScope;

namespace UiPath.Orchestrator.ResourceCatalog.Extensions
{
    public static class EntityScopeExtensions
    {
        /// <summary>
        /// Tenant, Folder and Global map by name; any other value throws NotImplementedException.
        /// </summary>
        public static ModelEntityScope ToResourceCatalogEntityScope(this EntityScope scope) => scope switch
        {
            EntityScope.Tenant => ModelEntityScope.Tenant,
            EntityScope.Folder => ModelEntityScope.Folder,
            EntityScope.Global => ModelEntityScope.Global,
            _ => throw new NotImplementedException()
        };
    }
}
