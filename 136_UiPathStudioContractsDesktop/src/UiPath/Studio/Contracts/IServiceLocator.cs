using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The host's service container, handed to each part's service registry.
    /// </summary>
    public interface IServiceLocator : IServiceResolver, System.IDisposable
    {
        void RegisterType<TInterface, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
            where TImplementation : TInterface;

        void RegisterType<T>(RegistrationType registrationType = RegistrationType.Singleton);

        /// <summary>
        /// Registers a type built by a factory that gets the locator to resolve what it needs.
        /// </summary>
        void RegisterType<T>(Func<IServiceLocator, T> factory, RegistrationType registrationType = RegistrationType.Singleton);

        /// <summary>
        /// Registers an object that is already built: every resolve of T gives it.
        /// </summary>
        void RegisterInstance<T>(T instance) where T : class;

        /// <summary>
        /// Registers an object that is already built under each of the given types.
        /// </summary>
        void RegisterInstance<T>(T instance, params Type[] types) where T : class;

        new T ResolveType<T>();

        /// <summary>
        /// Resolves T, handing the given values to its constructor before resolving the rest.
        /// </summary>
        T ResolveType<T>(params object[] arguments);

        /// <summary>
        /// Creates a child locator: the registrations made on it by the callback stay in it, and what it
        /// doesn't hold is resolved from this locator.
        /// </summary>
        IServiceLocator CreateNew(Func<IServiceLocator, bool> registrations);
    }
}
