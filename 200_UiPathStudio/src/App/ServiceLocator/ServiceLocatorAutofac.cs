using System;
using System.Linq;
using Autofac;
using Autofac.Builder;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.ServiceLocator
{
    /// <summary>
    /// The studio's service locator over an Autofac container: registrations go to the builder, and the
    /// container is built on the first resolve (or handed in once built elsewhere).
    /// </summary>
    public sealed class ServiceLocatorAutofac : IServiceLocator, IDisposable
    {
        private readonly ContainerBuilder _builder;
        private ILifetimeScope _container;

        public ServiceLocatorAutofac() : this(new ContainerBuilder())
        {
        }

        public ServiceLocatorAutofac(ContainerBuilder builder)
        {
            _builder = builder;
        }

        /// <summary>Resolves from a container built from the builder elsewhere.</summary>
        public ServiceLocatorAutofac WithContainer(IContainer container)
        {
            _container = container;
            return this;
        }

        public void RegisterType<TInterface, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
            where TImplementation : TInterface
            => Lifetime(_builder.RegisterType<TImplementation>().As<TInterface>(), registrationType);

        public void RegisterType<T>(RegistrationType registrationType = RegistrationType.Singleton)
            => Lifetime(_builder.RegisterType<T>().AsSelf(), registrationType);

        public void RegisterType<T>(Func<IServiceLocator, T> factory, RegistrationType registrationType = RegistrationType.Singleton)
            => Lifetime(_builder.Register(_ => factory(this)).As<T>(), registrationType);

        public void RegisterInstance<T>(T instance) where T : class => _builder.RegisterInstance(instance).As<T>();

        public void RegisterInstance<T>(T instance, params Type[] types) where T : class => _builder.RegisterInstance(instance).As(types);

        public T ResolveType<T>() => Scope.Resolve<T>();

        /// <summary>The values handed in reach the constructor's parameters of their types.</summary>
        public T ResolveType<T>(params object[] arguments)
            => Scope.Resolve<T>((arguments ?? Array.Empty<object>()).Select(argument => new TypedParameter(argument.GetType(), argument)));

        /// <summary>A child locator: its own registrations first, then this one's.</summary>
        public IServiceLocator CreateNew(Func<IServiceLocator, bool> registrations)
        {
            ServiceLocatorAutofac child = null;
            var scope = Scope.BeginLifetimeScope(builder => registrations?.Invoke(child = new ServiceLocatorAutofac(builder)));
            child ??= new ServiceLocatorAutofac();
            child._container = scope;
            return child;
        }

        private ILifetimeScope Scope => _container ??= _builder.Build();

        public void Dispose() => _container?.Dispose();

        private static void Lifetime<TLimit, TActivatorData, TStyle>(IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration, RegistrationType registrationType)
        {
            switch (registrationType)
            {
                case RegistrationType.Singleton:
                case RegistrationType.PerStudioSession:
                    registration.SingleInstance();
                    break;
                case RegistrationType.ContextSpecificSingleton:
                case RegistrationType.PerScope:
                    registration.InstancePerLifetimeScope();
                    break;
                default:
                    registration.InstancePerDependency();
                    break;
            }
        }
    }
}
