/*
 * Registers the NuGet3 package services, the robot feed authorization service and a stub query
 * filter factory in the Windsor container when the ABP module initializes. This runs after the
 * application and NuGet3 core modules it depends on.
 */
using Abp.Modules;
using Castle.Windsor;
using UiPath.Orchestrator.Application;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.NuGet.Model.Filtering;
using System;
using System.Linq;
using System.Linq.Expressions;
using Castle.MicroKernel.Registration;

namespace UiPath.Orchestrator.NuGet3.Packages
{
    [DependsOn(typeof(UiPathApplicationModule), typeof(NuGet3CoreModule))]
    public sealed class NuGet3PackagesModule : AbpModule
    {
        public override void Initialize()
        {
            IWindsorContainer container = IocManager.IocContainer;
            container.Register(
                For<IProcessPackagesService, NuGet3ProcessPackagesService>(),
                For<ILibraryPackagesService, NuGet3LibraryPackagesService>(),
                For<IFeedAuthorizationService, RobotFeedAuthorizationService>(),
                For<IPackageQueryFilterFactory, NullQueryFilterFactory>()
            );
        }

        /// <summary>
        /// Builds one registration that resolves as either TService or TImpl. It is named by the
        /// implementation's full type name, marked as the default for its service types and kept as
        /// one shared singleton instance.
        /// </summary>
        internal static ComponentRegistration<TService> For<TService, TImpl>()
            where TService : class
            where TImpl : TService
        {
            return Component.For<TService, TImpl>()
                .ImplementedBy<TImpl>()
                .Named(typeof(TImpl).FullName)
                .IsDefault()
                .LifestyleSingleton();
        }

        private sealed class NullQueryFilterFactory : IPackageQueryFilterFactory
        {
            public PackageQueryFilter Create<T>(
                Func<IQueryable, IQueryable> queryTransform,
                Func<IQueryable, IQueryable> countTransform = null)
            {
                // Any call fails with NotSupportedException; the search paths overridden by the
                // services in this document do not call it.
                throw new NotSupportedException();
            }
        }
    }
}
