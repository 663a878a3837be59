using System;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    /// <summary>
    /// Per-type audit rules covering ignored properties, formatters, and turning entities into
    /// dictionaries for serialization.
    /// </summary>
    public interface IAuditorTypeConfigurator
    {
        /// <summary>
        /// The type of the Entity that this configurator represents
        /// </summary>
        Type EntityType { get; }

        /// <summary>
        /// Returns true if the property needs to be excluded from auditing
        /// </summary>
        /// <param name="prop">Property name</param>
        bool ShouldIgnoreProperty(string prop);

        /// <summary>
        /// Applies the registered set of formatters to the values object
        /// </summary>
        /// <param name="entity">The current value of the entity</param>
        /// <param name="values">Dictionary containing property keys and values to be written to the chunks of stringified data</param>
        void ApplyFormatters(object entity, Dictionary<string, object> values);

        /// <summary>
        /// Parses an object and returns a dictionary ready to be serialized and written to the audit file.
        /// </summary>
        /// <param name="item">Entity instance</param>
        Dictionary<string, object> ParseObject(object item);

        /// <summary>
        /// Parses an object and returns a list of dictionaries ready to be serialized and written to the audit file.
        /// </summary>
        /// <param name="list">List containing entity instances</param>
        List<Dictionary<string, object>> ParseList(IEnumerable list);
    }
}
