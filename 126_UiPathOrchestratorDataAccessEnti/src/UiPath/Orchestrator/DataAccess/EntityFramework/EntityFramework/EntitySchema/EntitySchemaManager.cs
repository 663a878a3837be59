/*
 * Caches one schema per entity type in a process-wide concurrent dictionary and builds it on first
 * request; under contention GetOrAdd may run the factory more than once but stores only one
 * result.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.EntitySchema
{
    public static class EntitySchemaManager
    {
        public static ConcurrentDictionary<Type, IEntitySchema> Schemas { get; } = new ConcurrentDictionary<Type, IEntitySchema>();

        public static IEntitySchema<T> GetSchema<T>()
        {
            return Schemas.GetOrAdd(typeof(T), type =>
            {
                return new EntitySchema<T>();
            }) as IEntitySchema<T>;
        }
    }
}
