using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// How long a registered type's instance lives.
    /// </summary>
    public enum RegistrationType
    {
        /// <summary>A new instance for each resolution.</summary>
        Transient,

        /// <summary>One instance for every resolution.</summary>
        Singleton
    }

    /// <summary>
    /// The studio's service container, handed to each module's registration.
    /// </summary>
    public interface IServiceLocator
    {
        void RegisterType<TInterface, TImplementation>(RegistrationType registrationType = RegistrationType.Transient)
            where TImplementation : TInterface;

        void RegisterType<TImplementation>(RegistrationType registrationType = RegistrationType.Transient);

        /// <summary>
        /// Registers <typeparamref name="TInterface"/> as made by the factory, which may resolve other
        /// types from the locator.
        /// </summary>
        void RegisterType<TInterface>(Func<IServiceLocator, TInterface> factory, RegistrationType registrationType = RegistrationType.Transient);

        T ResolveType<T>();
    }
}
