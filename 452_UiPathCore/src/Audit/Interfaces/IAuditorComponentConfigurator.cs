/*
 * Read side of component audit settings: display-name properties, the primary entity's id property
 * and type, and per-type relationship configurators.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UiPath.Core.Audit.Interfaces
{
    public interface IAuditorComponentConfigurator
    {
        IEnumerable<PropertyInfo> DisplayNamePropertiesInfo { get; }
        Type DisplayNameEntityType { get; }

        PropertyInfo PrimaryEntityIdPropertyInfo { get; }
        Type PrimaryEntityType { get; }

        Dictionary<PropertyInfo, IAuditorTypeConfigurator> GetIncludedRelationships(Type entityType);
    }
}
