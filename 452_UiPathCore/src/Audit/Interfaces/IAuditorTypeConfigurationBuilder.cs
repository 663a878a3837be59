using System;
using System.Linq.Expressions;

namespace UiPath.Core.Audit.Interfaces
{
    /// <summary>
    /// Interface for configuring types. Any operation is valid in a single configuration only.
    /// </summary>
    public interface IAuditorTypeConfigurationBuilder<T>
    {
        /// <summary>
        /// Ignores certain properties. Supports nested expressions for primary and display name configurations.
        /// </summary>
        IAuditorTypeConfigurationBuilder<T> IgnoreProperties(params Expression<Func<T, object>>[] exps);

        /// <summary>
        /// Includes certain properties with higher priority than ignored properties.
        /// </summary>
        IAuditorTypeConfigurationBuilder<T> IncludeProperties(params Expression<Func<T, object>>[] exps);
    }
}
