using System;
using System.Collections.Concurrent;

namespace UiPath.Form.ActivityLibrary.Contracts.Service
{
    /// <summary>
    /// The form services registry: FormLibraryService.Register puts itself here as the designer and
    /// renderer service, and the form activities resolve them.
    /// </summary>
    public class ServiceLocator
    {
        private readonly ConcurrentDictionary<Type, object> _singletons = new ConcurrentDictionary<Type, object>();

        public static ServiceLocator Instance { get; } = new ServiceLocator();

        public void RegisterSingleton<T>(T instance) where T : class
        {
            _singletons[typeof(T)] = instance;
        }

        /// <summary>The registered instance, or null when none was registered.</summary>
        public T Resolve<T>() where T : class
        {
            return _singletons.TryGetValue(typeof(T), out var instance) ? (T)instance : null;
        }
    }
}
