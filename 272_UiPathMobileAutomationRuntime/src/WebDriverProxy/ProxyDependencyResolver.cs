/*
 * Web API dependency resolver. Types derived from ApiController are built anew on every call
 * through the first constructor GetConstructors returns, with each parameter resolved recursively
 * through GetService. Any other type is looked up in the registered dictionary, giving null when
 * absent. BeginScope returns the resolver itself, so scopes share its registrations and their
 * Dispose does nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dependencies;

namespace UiPath.MobileAutomation.Runtime.WebDriverProxy
{
	public class ProxyDependencyResolver : IDependencyResolver
	{
		private readonly IDictionary<Type, object> _registeredServices;
		/// <summary>
		/// Caches the chosen constructor per controller type, null included, so reflection runs
		/// once per type.
		/// </summary>
		private readonly ConcurrentDictionary<Type, ConstructorInfo> _instanceConstructors = new ConcurrentDictionary<Type, ConstructorInfo>();

		public ProxyDependencyResolver(Dictionary<Type, object> registeredServices)
		{
			_registeredServices = registeredServices;
		}

		/// <summary>
		/// Adds or overwrites the entry for type; T plays no part in the lookup.
		/// </summary>
		public void Register<T>(Type type, T instance)
		{
			if (!_registeredServices.TryGetValue(type, out var _))
			{
				_registeredServices.Add(type, instance);
			}
			else
			{
				_registeredServices[type] = instance;
			}
		}

		public void Dispose()
		{
		}

		public object GetService(Type serviceType)
		{
			return GetServiceInternal(serviceType);
		}

		public IEnumerable<object> GetServices(Type serviceType)
		{
			// Always one element, which is null for an unregistered type.
			return new[]
			{
				GetServiceInternal(serviceType),
			};
		}

		private object GetServiceInternal(Type serviceType)
		{
			if (serviceType.IsSubclassOf(typeof(ApiController)))
			{
				if (!_instanceConstructors.TryGetValue(serviceType, out var instanceConstructor))
				{
					instanceConstructor = serviceType.GetConstructors().FirstOrDefault();
					_instanceConstructors[serviceType] = instanceConstructor;
				}

				if (instanceConstructor == null)
				{
					return null;
				}

				var parameters = instanceConstructor.GetParameters().Select(p => GetService(p.ParameterType)).ToArray();
				return instanceConstructor.Invoke(parameters);
			}
			else
			{
				_registeredServices.TryGetValue(serviceType, out var service);
				return service;
			}
		}

		public IDependencyScope BeginScope()
		{
			return this;
		}
	}
}
