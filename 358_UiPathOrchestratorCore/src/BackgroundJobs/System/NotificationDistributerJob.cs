using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Notifications;
using Abp.Timing;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// One distribution pass of the published notifications (the alerts): the oldest pending ones,
    /// up to the distributor's read batch, are handed to the notification distributer, which makes
    /// the users' notifications for the subscribed users of the notification's tenants and removes
    /// the published one. Those pending for longer than the distributor's age limit are dropped
    /// undistributed, a delete batch at a time. A notification that fails is logged and the others
    /// go on.
    /// </summary>
    public class NotificationDistributerJob : BaseSystemJob, ITransientDependency
    {
        public IRepository<NotificationInfo, Guid> Notifications { get; set; }

        public INotificationDistributer NotificationDistributer { get; set; }

        public ISettingsProvider SettingsProvider { get; set; }

        protected override async Task ExecuteInternalAsync()
        {
            var oldest = Clock.Now.AddMinutes(-SettingsProvider.NotificationsDistributorIgnoreOlderThanMinutes());
            List<(Guid Id, bool Expired)> pending;
            using (var unitOfWork = UnitOfWorkManager.Begin())
            {
                pending = Notifications.GetAll()
                    .OrderBy(n => n.CreationTime)
                    .Take(SettingsProvider.NotificationsDistributorReadBatchSize())
                    .Select(n => new { n.Id, n.CreationTime })
                    .ToList()
                    .Select(n => (n.Id, n.CreationTime < oldest))
                    .ToList();
                await unitOfWork.CompleteAsync();
            }

            foreach (var batch in pending.Where(n => n.Expired).Select(n => n.Id).Chunk(SettingsProvider.NotificationsDistributorDeleteBatchSize()))
            {
                var ids = batch.ToList();
                using var unitOfWork = UnitOfWorkManager.Begin();
                await Notifications.DeleteAsync(n => ids.Contains(n.Id));
                await unitOfWork.CompleteAsync();
            }

            var distributed = 0;
            foreach (var (id, _) in pending.Where(n => !n.Expired))
            {
                try
                {
                    await NotificationDistributer.DistributeAsync(id);
                    distributed++;
                }
                catch (Exception ex)
                {
                    Logger.Error($"The notification {id} could not be distributed.", ex);
                }
            }

            Logger.Debug($"{distributed} notifications distributed, {pending.Count(n => n.Expired)} too old to distribute dropped.");
        }
    }
}
