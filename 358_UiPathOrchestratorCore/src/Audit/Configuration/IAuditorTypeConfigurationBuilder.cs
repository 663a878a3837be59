using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    /// <summary>
    /// Fluent builder: every method returns the same builder, so calls can be chained for a single
    /// entity type.
    /// </summary>
    public interface IAuditorTypeConfigurationBuilder<T>
    {
        /// <summary>
        /// For each expression defining an entity property, record it as an ignored property
        /// </summary>
        IAuditorTypeConfigurationBuilder<T> IgnoreProperties(params Expression<Func<T, object>>[] exps);

        /// <summary>
        /// For each expression defining an entity property, record it as an included property (but needs building of the tree, sort of creating and parsing a select)
        /// </summary>
        IAuditorTypeConfigurationBuilder<T> IncludeProperties(params Expression<Func<T, object>>[] exps);

        /// <summary>
        /// For each expression defining an entity property of the included types, record it as an included property (but needs building of the tree, sort of creating and parsing a select)
        /// </summary>
        IAuditorTypeConfigurationBuilder<T> IncludeIgnoredProperties(params Expression<Func<T, object>>[] exps);

        /// <summary>
        /// Registers the actions to be used when serializing the entity to chunks of string. It is the configuration way to extract complex object data or use complex structures
        /// in the Entity.
        /// </summary>
        IAuditorTypeConfigurationBuilder<T> AddFormatters(params Action<T, Dictionary<string, object>>[] formatters);
    }
}
