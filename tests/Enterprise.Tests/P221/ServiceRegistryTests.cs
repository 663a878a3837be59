using System;
using System.IO.Abstractions;
using System.Linq;
using Autofac;
using Autofac.Builder;
using UiPath.PackageExplorer.Core.Configuration;
using UiPath.PackageExplorer.Core.Services;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shell.Packaging;
using Xunit;

namespace Enterprise.Tests.P221
{
    public class ServiceRegistryTests
    {
        /// <summary>The host's container, played by Autofac, built on first resolve.</summary>
        private sealed class AutofacServiceLocator : IServiceLocator
        {
            public void Dispose() { }
            private readonly ContainerBuilder _builder = new();
            private IContainer _container;

            public void RegisterType<TInterface, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
                where TImplementation : TInterface =>
                Lifetime(_builder.RegisterType(typeof(TImplementation)).As(typeof(TInterface)), registrationType);

            public void RegisterType<T>(RegistrationType registrationType = RegistrationType.Singleton) =>
                Lifetime(_builder.RegisterType(typeof(T)), registrationType);

            public void RegisterType<T>(Func<IServiceLocator, T> factory, RegistrationType registrationType = RegistrationType.Singleton) =>
                Lifetime(_builder.Register(_ => (object)factory(this)).As(typeof(T)), registrationType);

            public void RegisterInstance<T>(T instance) where T : class => _builder.RegisterInstance(instance).As<T>();

            public T ResolveType<T>() => (_container ??= _builder.Build()).Resolve<T>();

            public void RegisterInstance<T>(T instance, params Type[] types) where T : class => _builder.RegisterInstance(instance).As(types);

            public T ResolveType<T>(params object[] arguments) =>
                (_container ??= _builder.Build()).Resolve<T>(arguments.Select(a => new TypedParameter(a.GetType(), a)));

            public IServiceLocator CreateNew(Func<IServiceLocator, bool> registrations) => throw new NotSupportedException();

            private static void Lifetime<TActivatorData, TStyle>(IRegistrationBuilder<object, TActivatorData, TStyle> registration, RegistrationType registrationType)
            {
                if (registrationType == RegistrationType.Singleton)
                {
                    registration.SingleInstance();
                }
                else
                {
                    registration.InstancePerDependency();
                }
            }
        }

        [Fact]
        public void The_registries_join_the_licence_validator_search_index_and_feed_services()
        {
            var locator = new AutofacServiceLocator();
            locator.RegisterInstance<IFileSystem>(new FileSystem());
            locator.RegisterInstance<IProfile>(new TestProfile());
            locator.RegisterInstance<ISettingsService>(new MemorySettingsService());
            locator.RegisterInstance<IPerformanceLog>(new NoPerformanceLog());
            locator.RegisterInstance<IPathConstants>(new FixedPathConstants { LocalPackagesFolder = "/nowhere" });
            locator.RegisterInstance<INuGetLicensesConfirmationService>(new AnsweringConfirmationService());

            ServiceRegistry.RegisterBefore(locator);
            ServiceRegistry.RegisterAfter(locator);

            Assert.IsType<PackagesLicensesValidator>(locator.ResolveType<IPackagesLicensesValidator>());
            Assert.IsType<SearchServiceIndex>(locator.ResolveType<ISearchServiceIndex>());
            Assert.Same(locator.ResolveType<ISearchServiceIndex>(), locator.ResolveType<ISearchServiceIndex>());
            Assert.Same(locator.ResolveType<IFeedService>(), locator.ResolveType<IFeedService>());
            Assert.IsType<FeedSearchCapabilityService>(locator.ResolveType<IFeedSearchCapabilityService>());
            Assert.IsType<FeedPersistanceService>(locator.ResolveType<IFeedPersistanceService>());
            Assert.IsType<SingleFeedSearchService>(locator.ResolveType<Func<string, ISingleFeedSearchService>>()("/feeds/local"));
        }
    }
}
