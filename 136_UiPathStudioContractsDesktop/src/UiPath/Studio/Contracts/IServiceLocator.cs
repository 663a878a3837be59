using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The host's service container, handed to each part's service registry.
    /// </summary>
    public interface IServiceLocator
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

        T ResolveType<T>();
    }
}
