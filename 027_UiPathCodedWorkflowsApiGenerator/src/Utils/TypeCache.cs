using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.CodedWorkflowsApiGenerator.Utils
{
    /// <summary>
    /// This class is a workaround for <see cref="AssemblyLoadContext.LoadFromStream(Stream)"/>
    /// which doesn't work properly as it seems to load only partially the assemblies(e.g. <see cref="Type.FullName"/> returns <see langword="null"/>)
    /// It creates a mapping between ViewModel Types loaded with <see cref="AssemblyLoadContext.LoadFromStream(Stream)"/> and Types loaded
    /// with CoreCoded Workflows Context in order to search with their fully qualified name.
    /// </summary>
    internal class TypeCache
    {
        /// <summary>
        /// Keyed by Type.FullName; only types whose full name appears in the requested set are
        /// kept.
        /// </summary>
        private readonly Dictionary<string, Type> _loadedTypes;
        private readonly HashSet<Type> _skippedTypes = new HashSet<Type>();

        public TypeCache(IEnumerable<Assembly> assemblies, HashSet<string> typesToLoad)
        {
            _skippedTypes = new HashSet<Type>();
            // ToDictionary throws if two assemblies expose a type with the same full name, so the
            // assembly set must not overlap on requested types.
            _loadedTypes = assemblies
                .SelectMany(
                    a => a.GetTypes()
                        .Where(t =>
                        {
                            // Types with a null or empty FullName cannot be keyed, so they are
                            // recorded as skipped instead of failing the dictionary build.
                            if (string.IsNullOrEmpty(t.FullName))
                            {
                                _skippedTypes.Add(t);
                                return false;
                            }

                            return typesToLoad.Contains(t.FullName);
                        }))
                .ToDictionary(a => a.FullName);
        }

        /// <summary>
        /// Returns false when the name was never requested, belonged to a skipped type, or exists
        /// in no given assembly.
        /// </summary>
        internal bool TryGetValue(string viewModelType, out Type actualType)
        {
            return _loadedTypes.TryGetValue(viewModelType, out actualType);
        }
    }
}
