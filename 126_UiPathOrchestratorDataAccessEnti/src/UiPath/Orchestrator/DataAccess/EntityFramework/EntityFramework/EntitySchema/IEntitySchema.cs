/*
 * Splits the schema contract into a non-generic part, usable where only the Type is known such as
 * the shared cache, and a generic part that adds typed property values and per-property schema
 * lookups.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.EntitySchema
{
    public interface IEntitySchema
    {
        Type EntityType { get; }
        string TableName { get; }
        string TableSchema { get; }
        IEnumerable<string> AllColumns { get; }
        string GetPropertyNameByColumnName(string columnName);
    }
    public interface IEntitySchema<T> : IEntitySchema
    {
        object GetPropertyValue(T target, string propertyName);
        EntityPropertySchema<T> GetPropertySchema(string propertyName);
        EntityPropertySchema<T> GetPropertySchemaByColumnName(string columnName);
    }
}
