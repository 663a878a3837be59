// Stand-in for the application framework's dependency registration (not served for .NET Framework):
// a Castle Windsor container with registration by the marker interfaces.
using System;
using System.Linq;
using System.Reflection;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace Abp.Dependency
{
    public interface ITransientDependency { }

    public interface ISingletonDependency { }

    public interface IIocResolver
    {
        T Resolve<T>();
        object Resolve(Type type);
        void Release(object obj);
        bool IsRegistered(Type type);
    }

    public interface IIocManager : IIocResolver
    {
        IWindsorContainer IocContainer { get; }
        void RegisterAssemblyByConvention(Assembly assembly);
    }

    public interface IDisposableDependencyObjectWrapper<out T> : IDisposable
    {
        T Object { get; }
    }

    public class IocManager : IIocManager
    {
        public static IocManager Instance { get; private set; }

        static IocManager()
        {
            Instance = new IocManager();
        }

        public IocManager()
        {
            IocContainer = new WindsorContainer();
            IocContainer.Register(Component.For<IocManager, IIocManager, IIocResolver>().Instance(this));
        }

        public IWindsorContainer IocContainer { get; private set; }

        /// <summary>
        /// Registers the concrete classes of the assembly that carry a dependency marker interface,
        /// under themselves and their interfaces.
        /// </summary>
        public void RegisterAssemblyByConvention(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                bool transient = typeof(ITransientDependency).IsAssignableFrom(type);
                bool singleton = typeof(ISingletonDependency).IsAssignableFrom(type);
                if ((!transient && !singleton) || IocContainer.Kernel.HasComponent(type.FullName))
                    continue;
                var services = new[] { type }.Concat(type.GetInterfaces().Where(i => !i.IsGenericTypeDefinition && i.IsPublic)).ToArray();
                var registration = Component.For(services).ImplementedBy(type).Named(type.FullName);
                IocContainer.Register(transient ? registration.LifestyleTransient() : registration.LifestyleSingleton());
            }
        }

        public T Resolve<T>() => IocContainer.Resolve<T>();

        public object Resolve(Type type) => IocContainer.Resolve(type);

        public void Release(object obj)
        {
            if (obj != null)
                IocContainer.Release(obj);
        }

        public bool IsRegistered(Type type) => IocContainer.Kernel.HasComponent(type);
    }

    public static class IocResolverExtensions
    {
        public static IDisposableDependencyObjectWrapper<T> ResolveAsDisposable<T>(this IIocResolver resolver)
        {
            return new DisposableWrapper<T>(resolver, resolver.Resolve<T>());
        }

        private sealed class DisposableWrapper<T> : IDisposableDependencyObjectWrapper<T>
        {
            private readonly IIocResolver _resolver;

            public DisposableWrapper(IIocResolver resolver, T obj)
            {
                _resolver = resolver;
                Object = obj;
            }

            public T Object { get; }

            public void Dispose() => _resolver.Release(Object);
        }
    }
}
