/*
 * Builds a column-to-property map for one entity type and per-property schemas when constructed.
 * Construction fails with InvalidOperationException if the type has no table name, has no mapped
 * fields, or maps a column to a property that is not among its entity properties. After that,
 * lookups by unknown column or property name throw ArgumentException instead of returning null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.EntitySchema
{
    public class EntitySchema<T> : IEntitySchema<T>
    {
        private readonly IDictionary<string, string> _fieldPropertyMap;
        private readonly IDictionary<string, EntityPropertySchema<T>> _propertyMap;

        public Type EntityType { get; } = typeof(T);

        public EntitySchema()
        {
            (string tableName, string schemaName) = EntityExtensions.GetTableName<T>();
            TableName = tableName;
            TableSchema = schemaName;

            if (string.IsNullOrWhiteSpace(TableName))
            {
                throw new InvalidOperationException($"Entity type {EntityType.FullName} does not have a TableAttribute");
            }

            _fieldPropertyMap = EntityExtensions.GetDatabaseProperties<T>();
            if (_fieldPropertyMap == null || _fieldPropertyMap.Count == 0)
            {
                throw new InvalidOperationException($"Entity type {EntityType.FullName} does not have any fields defined");
            }

            // ToDictionary throws if two entity properties share a name.
            _propertyMap = EntityExtensions.GetEntityProperties<T>().ToDictionary(pi => pi.Name, pi => new EntityPropertySchema<T>(pi));
            // Reports the first mapped property name that has no schema entry, so a broken mapping
            // fails here rather than on first lookup.
            var extraMapping = _fieldPropertyMap.Values.Where(prop => !_propertyMap.ContainsKey(prop)).FirstOrDefault();
            if (!string.IsNullOrEmpty(extraMapping))
            {
                throw new InvalidOperationException($"The property {extraMapping} is not defined in property map for type {EntityType.FullName}");
            }
        }
        public string TableName { get; }
        public string TableSchema { get; }
        public IEnumerable<string> AllColumns => _fieldPropertyMap.Keys;

        /// <summary>
        /// Keys are database column names and values are property names, e.g. a column mapped to
        /// property Id returns "Id".
        /// </summary>
        public string GetPropertyNameByColumnName(string columnName)
        {
            if (!_fieldPropertyMap.TryGetValue(columnName, out string propertyName))
            {
                throw new ArgumentException($"Invalid column name {columnName}");
            }
            return propertyName;
        }

        public EntityPropertySchema<T> GetPropertySchema(string propertyName)
        {
            if (!_propertyMap.TryGetValue(propertyName, out var propertySchema))
            {
                throw new ArgumentException($"Invalid property name {propertyName}");
            }
            return propertySchema;
        }
        /// <summary>
        /// Two lookups, column to property and then property to schema; either one can throw
        /// ArgumentException.
        /// </summary>
        public EntityPropertySchema<T> GetPropertySchemaByColumnName(string columnName)
        {
            return GetPropertySchema(GetPropertyNameByColumnName(columnName));
        }

        /// <summary>
        /// Returns the value boxed by the compiled getter, and throws with the entity type named
        /// when the property is unknown.
        /// </summary>
        public object GetPropertyValue(T target, string propertyName)
        {
            if (!_propertyMap.TryGetValue(propertyName, out var propertySchema))
            {
                throw new ArgumentException($"Property name {propertyName} is not defined in {EntityType.FullName}");
            }

            return propertySchema.GetValue(target);
        }
    }
}
