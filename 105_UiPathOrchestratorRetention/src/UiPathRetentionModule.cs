using Abp.Modules;
using Abp.Reflection.Extensions;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Orchestrator.Retention.Core.Releases.Models;
using UiPath.Orchestrator.Retention.Queues;
using UiPath.Orchestrator.Retention.Queues.Workers;
using UiPath.Orchestrator.Retention.Releases;
using UiPath.Orchestrator.Retention.Releases.Workers;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Retention;

/// <summary>
/// Registers the retention jobs (their staging workers and the background task handlers that work
/// the staged items off), the policy writers and auditors under the base types the handlers ask
/// for, the alert publishers and the conventional services. The host registers the retention
/// tables (its database context), the storage and the background task service.
/// </summary>
[DependsOn(typeof(UiPathCoreModule))]
public class UiPathRetentionModule : UiAbpModule
{
    public override void Initialize()
    {
        var assembly = typeof(UiPathRetentionModule).GetAssembly();
        IocManager.RegisterAssemblyByConvention(assembly);
        IocManager.IocContainer.Register(
            Classes.FromAssembly(assembly).IncludeNonPublicTypes().BasedOn<IBackgroundTaskHandler>().WithServiceSelf().LifestyleTransient(),
            Classes.FromAssembly(assembly).BasedOn<IRetentionJob>().WithServiceSelf().WithServiceAllInterfaces().LifestyleTransient(),
            Component.For<BaseRetentionPolicyWriter<QueueItemArchiveRetentionPolicyModel, UiQueueRetentionSetting, UiArchivableQueueItem>>().ImplementedBy<QueueItemArchiveRetentionPolicyWriter>().LifestyleTransient(),
            Component.For<BaseRetentionPolicyWriter<QueueItemDeleteRetentionPolicyModel, UiQueueRetentionSetting, UiDeletableQueueItem>>().ImplementedBy<QueueItemDeleteRetentionPolicyWriter>().LifestyleTransient(),
            Component.For<BaseRetentionPolicyWriter<JobArchiveRetentionPolicyModel, UiReleaseRetentionSetting, UiArchivableJob>>().ImplementedBy<JobArchiveRetentionPolicyWriter>().LifestyleTransient(),
            Component.For<BaseRetentionPolicyWriter<JobDeleteRetentionPolicyModel, UiReleaseRetentionSetting, UiDeletableJob>>().ImplementedBy<JobDeleteRetentionPolicyWriter>().LifestyleTransient(),
            Component.For<BaseRetentionAuditor<UiQueueRetentionSetting>, IQueueRetentionAuditor>().ImplementedBy<QueueRetentionAuditor>().LifestyleTransient(),
            Component.For<BaseRetentionAuditor<UiReleaseRetentionSetting>>().ImplementedBy<ReleaseRetentionAuditor>().LifestyleTransient(),
            Component.For<QueueRetentionAlertPublisher, IQueueRetentionAlertPublisher>().ImplementedBy<QueueRetentionAlertPublisher>().LifestyleTransient(),
            Component.For<ReleaseRetentionAlertPublisher>().ImplementedBy<ReleaseRetentionAlertPublisher>().LifestyleTransient());
    }
}
