/*
 * Creates a separate application domain and builds objects inside it, handing back proxies that
 * callers use across the domain boundary. The constructor creates the domain first and then,
 * through Create, builds an AssemblyContainer inside it. Assemblies and Name are read through that
 * container and the underlying domain. On disposal the assembly container is disposed before the
 * domain is unloaded, because it lives in that domain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security.Policy;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    internal class AppDomainContainer : MarshalByRefServiceBase, IAppDomainContainer
    {
        private readonly AppDomain _appDomain;
        public IEnumerable<IAssemblyInfo> Assemblies
        {
            get { return AssemblyContainer?.Assemblies; }
        }

        public IAssemblyContainer AssemblyContainer { get; }

        public string Name
        {
            get { return _appDomain?.FriendlyName; }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        internal AppDomainContainer(string name)
        {
            _appDomain = CreateDomain(name);

            // The assembly container is built inside the new domain through Create, so it lives
            // there and is reached by proxy; this is why the domain must exist first.
            AssemblyContainer = Create<AssemblyContainer>();
        }

        public T Create<T>()
        {
            TraceUtils.TryTraceAccess(this, "Start");

            Type type = typeof(T);

            // Only MarshalByRefObject types qualify, because the instance is constructed in the
            // child domain and the caller must receive a proxy to it; any other type raises
            // InvalidOperationException before anything is created.
            if (!typeof(MarshalByRefObject).IsAssignableFrom(type))
            {
                throw new InvalidOperationException(string.Format(ExceptionMessages.TypeMustInheritMarshalByRef, type));
            }

            // The child domain loads T's assembly by its full name and builds T with its
            // parameterless constructor.
            T result = (T)_appDomain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);

            TraceUtils.TryTraceAccess(this, "End");

            return result;
        }

        private static AppDomain CreateDomain(string name)
        {
            TraceUtils.TryTraceAccess(name, "CreateStart");

            // setup domain
            string fativaBasePath = AppDomain.CurrentDomain.BaseDirectory;
            // The child domain reuses the current domain's base directory and configuration file,
            // so it resolves assemblies and reads settings as the host does; MultiDomain allows
            // assemblies to be loaded domain-neutral and shared.
            var appDomainSetup = new AppDomainSetup
            {
                LoaderOptimization = LoaderOptimization.MultiDomain,
                ApplicationBase = fativaBasePath,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            };

            TraceUtils.TryTraceAccess(name, "BeforeCreateAppDomain");

            // Evidence and permission set are taken from the current domain; the empty StrongName
            // array names no assemblies for full trust.
            AppDomain appDomain = AppDomain.CreateDomain(name,
                                                         AppDomain.CurrentDomain.Evidence,
                                                         appDomainSetup,
                                                         AppDomain.CurrentDomain.PermissionSet,
                                                         new StrongName[0]);

            TraceUtils.TryTraceAccess(name, "AfterCreateAppDomain");

            return appDomain;
        }
        protected override void OnDisposing()
        {
            TraceUtils.TryTraceAccess(this, "Start");

            base.OnDisposing();

            TraceUtils.TryTraceAccess(this, "BeforeRaiseDisposeEvent");

            // The assembly container lives in the child domain, so it must be disposed before the
            // unload; once AppDomain.Unload runs, proxies into that domain can no longer be used.
            AssemblyContainer?.Dispose();

            TraceUtils.TryTraceAccess(this, "AfterRaiseDisposeEvent");

            TraceUtils.TryTraceAccess(this, "BeforeUnloadAppDomain");

            AppDomain.Unload(_appDomain);

            TraceUtils.TryTraceAccess(this, "AfterUnloadAppDomain");
        }

        public IAppDomainServiceHost CreateHost()
        {
            return Create<AppDomainServiceHost>();
        }
    }
}
