using System.Linq;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.ServiceLocator
{
    public static class ServiceLocatorExtensions
    {
        /// <summary>
        /// Registers the implementation under both interfaces: each resolves the implementation, so a
        /// singleton serves both with one instance.
        /// </summary>
        public static void RegisterType<TInterface1, TInterface2, TImplementation>(this IServiceLocator serviceLocator, RegistrationType registrationType = RegistrationType.Transient)
            where TImplementation : TInterface1, TInterface2
        {
            serviceLocator.RegisterType<TImplementation>(registrationType);
            serviceLocator.RegisterType<TInterface1>(locator => locator.ResolveType<TImplementation>());
            serviceLocator.RegisterType<TInterface2>(locator => locator.ResolveType<TImplementation>());
        }

        /// <summary>
        /// Registers the implementation under three interfaces, as the form with two does.
        /// </summary>
        public static void RegisterType<TInterface1, TInterface2, TInterface3, TImplementation>(this IServiceLocator serviceLocator, RegistrationType registrationType = RegistrationType.Transient)
            where TImplementation : TInterface1, TInterface2, TInterface3
        {
            serviceLocator.RegisterType<TInterface1, TInterface2, TImplementation>(registrationType);
            serviceLocator.RegisterType<TInterface3>(locator => locator.ResolveType<TImplementation>());
        }

        /// <summary>
        /// Registers the implementation when asked to; otherwise the interface resolves to null, so its
        /// users can tell that the service is not offered.
        /// </summary>
        public static void RegisterOptionalType<TInterface, TImplementation>(this IServiceLocator serviceLocator, bool register, RegistrationType registrationType = RegistrationType.Singleton)
            where TImplementation : TInterface
        {
            if (register)
            {
                serviceLocator.RegisterType<TInterface, TImplementation>(registrationType);
            }
            else
            {
                serviceLocator.RegisterType<TInterface>(_ => default, registrationType);
            }
        }

        /// <summary>
        /// Registers the implementation under both interfaces when asked to (as the form with two interfaces
        /// does); otherwise both resolve to null.
        /// </summary>
        public static void RegisterOptionalType<TInterface1, TInterface2, TImplementation>(this IServiceLocator serviceLocator, bool register, RegistrationType registrationType = RegistrationType.Singleton)
            where TImplementation : TInterface1, TInterface2
        {
            if (register)
            {
                serviceLocator.RegisterType<TInterface1, TInterface2, TImplementation>(registrationType);
            }
            else
            {
                serviceLocator.RegisterType<TInterface1>(_ => default, registrationType);
                serviceLocator.RegisterType<TInterface2>(_ => default, registrationType);
            }
        }

        /// <summary>
        /// Registers the implementation under a name, as <see cref="RegisterNamedType{TInterface, TImplementation}"/>
        /// does, made with the <typeparamref name="TParameter1"/> and <typeparamref name="TParameter2"/> registered
        /// under the given names (<see cref="ResolveNamed{TInterface}"/>); its other constructor parameters are
        /// resolved as usual. A singleton is made once.
        /// </summary>
        public static void RegisterNamedTypeWithParameters<TInterface, TImplementation, TParameter1, TParameter2>(this IServiceLocator serviceLocator,
            string name, string parameter1Name, string parameter2Name, RegistrationType registrationType = RegistrationType.Singleton)
            where TImplementation : TInterface
        {
            TInterface Create(IServiceLocator locator)
            {
                var constructor = typeof(TImplementation).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                var arguments = constructor.GetParameters().Select(parameter =>
                    parameter.ParameterType == typeof(TParameter1) ? locator.ResolveNamed<TParameter1>(parameter1Name)
                    : parameter.ParameterType == typeof(TParameter2) ? locator.ResolveNamed<TParameter2>(parameter2Name)
                    : typeof(IServiceResolver).GetMethod(nameof(IServiceResolver.ResolveType)).MakeGenericMethod(parameter.ParameterType).Invoke(locator, null))
                    .ToArray();
                return (TInterface)constructor.Invoke(arguments);
            }

            var singleton = registrationType == RegistrationType.Singleton ? new System.Lazy<TInterface>(() => Create(serviceLocator)) : null;
            serviceLocator.RegisterInstance(new NamedRegistration<TInterface>(name, locator => singleton != null ? singleton.Value : Create(locator)));
        }

        /// <summary>
        /// Registers the implementation under a name: <see cref="ResolveNamed{TInterface}"/> with that name gives it.
        /// </summary>
        public static void RegisterNamedType<TInterface, TImplementation>(this IServiceLocator serviceLocator, string name, RegistrationType registrationType = RegistrationType.Singleton)
            where TImplementation : TInterface
        {
            serviceLocator.RegisterType<TImplementation>(registrationType);
            serviceLocator.RegisterInstance(new NamedRegistration<TInterface>(name, locator => locator.ResolveType<TImplementation>()));
        }

        /// <summary>The implementation registered under the name, the last one where several are; else the default.</summary>
        public static TInterface ResolveNamed<TInterface>(this IServiceLocator serviceLocator, string name)
        {
            var registration = serviceLocator.ResolveType<System.Collections.Generic.IEnumerable<NamedRegistration<TInterface>>>()
                .LastOrDefault(r => r.Name == name);
            return registration == null ? default : registration.Resolve(serviceLocator);
        }

        public sealed class NamedRegistration<TInterface>
        {
            public NamedRegistration(string name, System.Func<IServiceLocator, TInterface> resolve)
            {
                Name = name;
                Resolve = resolve;
            }

            public string Name { get; }

            public System.Func<IServiceLocator, TInterface> Resolve { get; }
        }
    }
}
