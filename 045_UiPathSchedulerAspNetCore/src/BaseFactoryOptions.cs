/*
 * Keeps a map from names to types. Subclasses fill it through RegisterName, and factories query it
 * through TryResolveType. Registering a name that is already present replaces its type.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Scheduler.AspNetCore
{
    public abstract class BaseFactoryOptions
    {
        private readonly Dictionary<string, Type> _nameToTypeMapping = new Dictionary<string, Type>();

        public bool TryResolveType(string name, out Type resolvedType)
        {
            return _nameToTypeMapping.TryGetValue(name, out resolvedType);
        }
        protected void RegisterName<T>(string name)
        {
            _nameToTypeMapping[name] = typeof(T);
        }
    }
}
