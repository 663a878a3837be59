/*
 * Registers this assembly's components in the Castle Windsor container through ABP. PreInitialize
 * makes sure the typed factory facility exists, which the AsFactory registrations in Initialize
 * need to turn the two delegate types into store factories.
 */
using System;
using System.Linq;

using Abp.Modules;

using Castle.Core;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;

using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.NuGet3.Packages;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server.Stores;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Storage;


namespace UiPath.Orchestrator.NuGet3.Server
{
	[DependsOn( typeof( UiPathCoreModule ), typeof( OrchestratorStorageModule ) )]
	public sealed class NuGet3CoreModule : AbpModule
	{
		public override void PreInitialize()
		{
			// The facility is added only when no other module has already added it.
			if( ! IocManager.IocContainer.Kernel.GetFacilities().Any( x => x is TypedFactoryFacility ) )
				IocManager.IocContainer.AddFacility<TypedFactoryFacility>();
		}

		public override void Initialize()
		{
			// Picks up the assembly's convention-marked types, such as transient services.
			IocManager.RegisterAssemblyByConvention( GetType().Assembly );

			IocManager.IocContainer.Register(
				Component.For<IFeedFactory>().ImplementedBy<NuGet3FeedFactory>().LifestyleSingleton().IsDefault(),
				Component.For<HttpNuGetClientFactory>().LifestyleSingleton(),
				// The stores of a feed, made by the typed factory for each feed the server is asked about.
				Component.For<Func<InternalFeedInfo, IPackageDefinitionStore>>().AsFactory(),
				Component.For<Func<InternalFeedInfo, IPackageContentStore>>().AsFactory()
			);
		}
	}
}
