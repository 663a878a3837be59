using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.ServiceLocator
{
    /// <summary>
    /// The studio's service container: types, factories and instances registered by interface; a type
    /// is built through its constructor with the most parameters, each resolved from the container
    /// (the locator itself for IServiceLocator) unless the caller hands in a value of that type. A child
    /// made by CreateNew resolves from its own registrations first, then from its parent. A delegate
    /// type that is not registered (a Func or a factory delegate) resolves its return type with the
    /// delegate's arguments handed in.
    /// </summary>
    public class ServiceLocator : IServiceLocator, IDisposable
    {
        private readonly ServiceLocator _parent;
        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly object _lock = new object();

        private ServiceLocator(ServiceLocator parent)
        {
            _parent = parent;
        }

        public static ServiceLocator New() => new ServiceLocator(null);

        public void RegisterType<TInterface, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
            where TImplementation : TInterface =>
            Add(typeof(TInterface), new Registration(registrationType, (locator, args) => locator.Build(typeof(TImplementation), args)));

        public void RegisterType<T>(RegistrationType registrationType = RegistrationType.Singleton) =>
            Add(typeof(T), new Registration(registrationType, (locator, args) => locator.Build(typeof(T), args)));

        public void RegisterType<T>(Func<IServiceLocator, T> factory, RegistrationType registrationType = RegistrationType.Singleton) =>
            Add(typeof(T), new Registration(registrationType, (locator, args) => factory(locator)));

        public void RegisterInstance<T>(T instance) where T : class => RegisterInstance(instance, typeof(T));

        public void RegisterInstance<T>(T instance, params Type[] types) where T : class
        {
            foreach (var type in types)
            {
                Add(type, new Registration(RegistrationType.Singleton, null) { Instance = instance });
            }
        }

        public T ResolveType<T>() => (T)Resolve(typeof(T), Array.Empty<object>());

        public T ResolveType<T>(params object[] arguments) => (T)Resolve(typeof(T), arguments ?? Array.Empty<object>());

        public IServiceLocator CreateNew(Func<IServiceLocator, bool> registrations)
        {
            var child = new ServiceLocator(this);
            registrations?.Invoke(child);
            return child;
        }

        /// <summary>Disposes the singletons that this container built (not the instances handed to it) and forgets every registration.</summary>
        public void Dispose()
        {
            lock (_lock)
            {
                foreach (var registration in _registrations.Values)
                {
                    if (registration.Create != null && registration.Instance is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }

                _registrations.Clear();
            }
        }

        private void Add(Type type, Registration registration)
        {
            lock (_lock)
            {
                _registrations[type] = registration;
            }
        }

        private Registration Find(Type type)
        {
            for (var locator = this; locator != null; locator = locator._parent)
            {
                lock (locator._lock)
                {
                    if (locator._registrations.TryGetValue(type, out var registration))
                    {
                        return registration;
                    }
                }
            }

            return null;
        }

        private object Resolve(Type type, object[] arguments)
        {
            if (type == typeof(IServiceLocator))
            {
                return this;
            }

            var registration = Find(type);
            if (registration == null)
            {
                if (typeof(Delegate).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    return Factory(type);
                }

                if (type.IsInterface || type.IsAbstract)
                {
                    throw new InvalidOperationException($"No registration for {type.FullName}.");
                }

                return Build(type, arguments);
            }

            if (registration.Instance != null)
            {
                return registration.Instance;
            }

            // A singleton is kept with its registration; one built with the caller's values is not.
            if (registration.Lifetime == RegistrationType.Singleton && arguments.Length == 0)
            {
                lock (registration)
                {
                    return registration.Instance ??= registration.Create(this, arguments);
                }
            }

            return registration.Create(this, arguments);
        }

        private Delegate Factory(Type delegateType)
        {
            var invoke = delegateType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var arguments = System.Linq.Expressions.Expression.NewArrayInit(typeof(object),
                parameters.Select(p => System.Linq.Expressions.Expression.Convert(p, typeof(object))));
            var resolve = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Constant(this),
                typeof(ServiceLocator).GetMethod(nameof(Resolve), BindingFlags.NonPublic | BindingFlags.Instance),
                System.Linq.Expressions.Expression.Constant(invoke.ReturnType), arguments);
            return System.Linq.Expressions.Expression.Lambda(delegateType,
                System.Linq.Expressions.Expression.Convert(resolve, invoke.ReturnType), parameters).Compile();
        }

        private object Build(Type type, object[] arguments)
        {
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault() ?? throw new InvalidOperationException($"{type.FullName} has no public constructor.");

            var unused = arguments.ToList();
            var values = constructor.GetParameters().Select(parameter =>
            {
                var given = unused.FirstOrDefault(a => a != null && parameter.ParameterType.IsInstanceOfType(a));
                if (given != null)
                {
                    unused.Remove(given);
                    return given;
                }

                return Resolve(parameter.ParameterType, Array.Empty<object>());
            }).ToArray();

            return constructor.Invoke(values);
        }

        private sealed class Registration
        {
            public Registration(RegistrationType lifetime, Func<ServiceLocator, object[], object> create)
            {
                Lifetime = lifetime;
                Create = create;
            }

            public RegistrationType Lifetime { get; }

            public Func<ServiceLocator, object[], object> Create { get; }

            public object Instance { get; set; }
        }
    }
}
