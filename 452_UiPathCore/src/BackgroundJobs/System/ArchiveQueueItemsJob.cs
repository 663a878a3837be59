/*
 * A scheduled system job that raises an ArchiveItemsEvent on the event bus and logs that it
 * completed. The archiving itself is done by whatever handles that event.
 */
using System;
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Events.Bus;
using UiPath.Core.Resources;

namespace UiPath.Core.BackgroundJobs.System
{
    public class ArchiveQueueItemsJob : BaseSystemJob, ITransientDependency
    {
        public IEventBus EventBus { get; set; }

        public ArchiveQueueItemsJob()
        {
            // With ABP's null bus as the default, Trigger does nothing until a real bus is
            // injected.
            EventBus = NullEventBus.Instance;
        }

        public override void Execute(string args)
        {
            try
            {
                EventBus.Trigger(new ArchiveItemsEvent());

                Logger.DebugFormat(LogTmpl.CompletedOperation, "ArchiveItems");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }
    }
}
