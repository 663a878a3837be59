/*
 * Extends the base handler factory so that each handler it resolves is wrapped in the instrumented
 * handler decorator. The decorator's three generic arguments come from the resolved handler's
 * concrete type. The closed type is then built through reflection and given the inner handler and
 * the shared telemetry client. A null resolution is returned as null, without a wrapper.
 */
using System;

using Abp.Dependency;

using Castle.Windsor;

using Microsoft.ApplicationInsights;

using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Orchestrator.Web.ApplicationInsights.BackgroundTasks
{
	public sealed class InstrumentedBackgroundTaskHandlerFactory
		: BackgroundTaskHandlerFactory, ISingletonDependency
	{
		private readonly TelemetryClient _telemetryClient;
			
		public InstrumentedBackgroundTaskHandlerFactory(
			IWindsorContainer container,
			TelemetryClient telemetryClient)
			: base(container)
		{
			_telemetryClient = telemetryClient;
		}
		
		protected override IBackgroundTaskHandler ResolveHandler(string componentRegistrationName)
		{
			var inner = base.ResolveHandler(componentRegistrationName);
			if (inner is null)
			{
				return null;
			}

			var typeInfo = new BackgroundTaskHandlerTypeInfo(inner.GetType());
			return Activator.CreateInstance(
				typeof(InstrumentedBackgroundTaskHandler<,,>).MakeGenericType(typeInfo.HandlerType, typeInfo.ArgumentType, typeInfo.TaskRuntimeInfoType),
				inner, _telemetryClient) as IBackgroundTaskHandler;
		}
	}
}
