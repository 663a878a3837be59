using System;
using UiPath.Core.Enums;

namespace UiPath.Core.Audit.Interfaces
{
    /// <summary>
    /// Interface for global configurations, with scopes on both entity types and components.
    /// </summary>
    public interface IAuditorConfiguration
    {
        /// <summary>
        /// Method for resolving component-specific configuration.
        /// </summary>
        IAuditorComponentConfigurator GetConfigurationForComponent(AuditComponent component);

        /// <summary>
        /// Method for resolving type-specific configuration.
        /// </summary>
        IAuditorTypeConfigurator GetConfigurationForType(Type type);

        /// <summary>
        /// Returns whether a type should be skipped from auditing.
        /// </summary>
        bool ShouldIgnoreType(Type type);
    }
}
