using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Timing;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Alerts.Model;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Core.Model.Sessions;
using UiPath.Orchestrator.Core.Services.Alerts;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// The robots' sessions, of every tenant, that are available or busy but have not reported for
    /// the not-responding timeout are marked unresponsive, and each becomes an alert to its tenant
    /// and folder, the oldest reports first, up to the configured number of alerts a run. A session
    /// already marked is left alone until it reports again.
    /// </summary>
    public class DetectNotRespondingRobotsJob : BaseSystemJob, ITransientDependency
    {
        public IRepository<UiSession, long> Sessions { get; set; }

        public IRepository<UiRobot, long> Robots { get; set; }

        public AlertsManager AlertsManager { get; set; }

        public ISettingsProvider SettingsProvider { get; set; }

        protected override async Task ExecuteInternalAsync()
        {
            using var unitOfWork = UnitOfWorkManager.Begin();
            using var allTenants = UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.MustHaveTenant, AbpDataFilters.MayHaveTenant);

            var limit = Clock.Now.AddMinutes(-SettingsProvider.NotRespondingTimeoutMinutes());
            var sessions = (await Sessions.GetAllListAsync(s => s.RobotId != null && !s.IsUnresponsive
                    && (s.State == RobotState.Available || s.State == RobotState.Busy) && s.ReportingTime < limit))
                .OrderBy(s => s.ReportingTime)
                .ToList();
            foreach (var session in sessions)
            {
                session.IsUnresponsive = true;
                await Sessions.UpdateAsync(session);
            }

            var alerted = sessions.Take(SettingsProvider.DetectNotRespondingRobotsMaxAlertCount()).ToList();
            var robotIds = alerted.Select(s => s.RobotId.Value).ToList();
            var robotNames = (await Robots.GetAllListAsync(r => robotIds.Contains(r.Id))).ToDictionary(r => r.Id, r => r.Name);
            foreach (var session in alerted)
            {
                var alert = new RobotNotRespondingNotificationData
                {
                    RobotId = session.RobotId.Value,
                    RobotName = robotNames.GetValueOrDefault(session.RobotId.Value),
                    HostMachineName = session.HostMachineName,
                    ReportingTime = session.ReportingTime,
                };
                await AlertsManager.PublishAsync(alert, session.TenantId, session.OrganizationUnitId);
            }

            await unitOfWork.CompleteAsync();
            Logger.Debug($"{sessions.Count} robot sessions stopped responding; {alerted.Count} alerts published.");
        }
    }
}
