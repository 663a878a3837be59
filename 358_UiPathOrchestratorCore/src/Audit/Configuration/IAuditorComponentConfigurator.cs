using System;
using System.Collections.Generic;
using System.Reflection;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    /// <summary>
    /// Represents the audit configuration of a component
    /// </summary>
    public interface IAuditorComponentConfigurator
    {
        /// <summary>
        /// The component type of the entity which reports to this component.
        /// For example, Queues is the parent of Queues SpecificContent component.
        /// </summary>
        AuditComponent? ParentComponentToReport { get; }

        /// <summary>
        /// Reflection handles for the properties whose values make up the display name shown for an
        /// audited entity.
        /// </summary>
        IEnumerable<PropertyInfo> DisplayNamePropertiesInfo { get; }

        /// <summary>
        /// Entity type that owns the display name properties; it may differ from the primary entity
        /// type.
        /// </summary>
        Type DisplayNameEntityType { get; }

        /// <summary>
        /// Property read to get the id of the primary entity that an audit entry is tied to.
        /// </summary>
        PropertyInfo PrimaryEntityIdPropertyInfo { get; }

        /// <summary>
        /// Entity type whose id identifies the audited item for this component.
        /// </summary>
        Type PrimaryEntityType { get; }

        /// <summary>
        /// Returns a list of all related entities included for a given main type
        /// </summary>
        /// <param name="entityType">Main type we want to include related entities for</param>
        /// <returns>A dictionary, where keys represent the property and values represent the auditor configurator for it's type</returns>
        Dictionary<PropertyInfo, IAuditorTypeConfigurator> GetIncludedRelationships(Type entityType);

        /// <summary>
        /// Returns the list of types excluded from auditing for a given action
        /// </summary>
        IEnumerable<Type> GetExcludedTypesForAction(AuditAction action);
    }

}
