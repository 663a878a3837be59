using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Hosting;
using Abp;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Notifications;
using Abp.Timing;
using RazorEngine;
using RazorEngine.Templating;
using UiPath.Core.Alerts;
using UiPath.Core.Alerts.Model;
using UiPath.Core.EmailSender;
using UiPath.Core.Enums;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Model.Users;
using UiPath.Core.Services.Authorization;
using UiPath.Core.Services.Users;

namespace UiPath.Core.Services.Alerts
{
    /// <summary>
    /// The alert jobs: robots that stopped reporting become "not responding" alerts; the alerts of
    /// the last day are mailed as a summary, and the error alerts of the last period as a list, to
    /// the users of the tenant who may view alerts.
    /// </summary>
    public class AlertsManager : DomainServiceBase
    {
        /// <summary>
        /// The period that one periodic error mail covers, ending when it is sent.
        /// </summary>
        public static readonly TimeSpan ErrorMailPeriod = TimeSpan.FromHours(1);

        private readonly IUiPathRepository<UiSession> _sessionsRepository;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotificationsRepository;
        private readonly INotificationPublisher _notificationPublisher;
        private readonly UserManager _userManager;

        public AlertsManager(
            IUiPathRepository<UiSession> sessionsRepository,
            IRepository<TenantNotificationInfo, Guid> tenantNotificationsRepository,
            INotificationPublisher notificationPublisher,
            UserManager userManager)
        {
            _sessionsRepository = sessionsRepository;
            _tenantNotificationsRepository = tenantNotificationsRepository;
            _notificationPublisher = notificationPublisher;
            _userManager = userManager;
        }

        /// <summary>
        /// A robot whose session is available or busy but has not reported for the not-responding
        /// timeout (in minutes) raises one alert; its session is then marked unknown, so it is
        /// reported again only after it has reported in between.
        /// </summary>
        public virtual async Task DetectNotRespondingRobotsAsync()
        {
            using (var uow = UnitOfWorkManager.Begin())
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.MustHaveTenant, AbpDataFilters.MayHaveTenant))
            {
                var limit = Clock.Now.AddMinutes(-CommonSettingsConstants.NotRespondingTimeout);
                var sessions = _sessionsRepository.GetQuery(new[] { "Robot" }, false)
                    .Where(s => s.RobotId != null && (s.State == RobotState.Available || s.State == RobotState.Busy) && s.ReportingTime < limit)
                    .ToList();

                foreach (var session in sessions)
                {
                    var alert = new RobotStatusNotification
                    {
                        RobotId = session.RobotId.Value,
                        RobotName = session.Robot?.Name,
                        State = session.State,
                        NotResponding = true,
                        ReportingTime = session.ReportingTime
                    };
                    session.State = RobotState.Unknown;
                    await _sessionsRepository.UpdateAsync(session);

                    var recipients = GetRecipients(session.TenantId).Select(u => new UserIdentifier(session.TenantId, u.Id)).ToArray();
                    if (recipients.Length > 0)
                    {
                        await _notificationPublisher.PublishAsync(alert.GetTitle(), alert, alert.GetEntityIdentifier(), alert.GetSeverity(), recipients);
                    }
                }

                await uow.CompleteAsync();
            }
        }

        /// <summary>
        /// Each tenant that had alerts in the last day gets the day's counts, when alert mails are on.
        /// </summary>
        public virtual async Task SendDailyMailAsync()
        {
            if (!ConfigurationReader.SendEmailAlerts)
                return;

            using (var uow = UnitOfWorkManager.Begin())
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.MustHaveTenant, AbpDataFilters.MayHaveTenant))
            {
                var since = Clock.Now.AddDays(-1);
                foreach (var tenantId in GetTenantsWithAlerts(since))
                {
                    var body = RenderTemplate("DailyAlerts", GetDailySummary(tenantId));
                    await SendToRecipientsAsync(tenantId, "Daily alerts summary", body);
                }

                await uow.CompleteAsync();
            }
        }

        /// <summary>
        /// Each tenant that had error or fatal alerts in the last period gets them listed, when
        /// alert mails are on.
        /// </summary>
        public virtual async Task SendPeriodicErrorMailAsync()
        {
            if (!ConfigurationReader.SendEmailAlerts)
                return;

            using (var uow = UnitOfWorkManager.Begin())
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.MustHaveTenant, AbpDataFilters.MayHaveTenant))
            {
                var endDate = Clock.Now;
                var startDate = endDate - ErrorMailPeriod;
                foreach (var tenantId in GetTenantsWithAlerts(startDate))
                {
                    var summary = GetErrorSummary(tenantId, startDate, endDate);
                    if (summary.Count == 0)
                        continue;
                    await SendToRecipientsAsync(tenantId, "Error alerts", RenderTemplate("ErrorAlerts", summary));
                }

                await uow.CompleteAsync();
            }
        }

        /// <summary>
        /// The tenant's alerts of the last day, counted by title.
        /// </summary>
        public AlertsSummary GetDailySummary(int tenantId)
        {
            var since = Clock.Now.AddDays(-1);
            var stats = _tenantNotificationsRepository.GetAll()
                .Where(n => n.TenantId == tenantId && n.CreationTime >= since)
                .GroupBy(n => n.NotificationName)
                .ToDictionary(g => g.Key, g => g.Count());
            return new AlertsSummary(stats);
        }

        /// <summary>
        /// The tenant's error and fatal alerts from startDate up to endDate, newest first.
        /// </summary>
        public ErrorEmailSummary GetErrorSummary(int tenantId, DateTime startDate, DateTime endDate)
        {
            var items = _tenantNotificationsRepository.GetAll()
                .Where(n => n.TenantId == tenantId && n.CreationTime >= startDate && n.CreationTime < endDate
                            && n.Severity >= NotificationSeverity.Error)
                .OrderByDescending(n => n.CreationTime)
                .ToList()
                .Select(n => new ErrorEmailItem { Data = n.Data, DataTypeName = n.DataTypeName, CreationTime = n.CreationTime, Severity = n.Severity })
                .ToList();
            return new ErrorEmailSummary { Items = items, Count = items.Count, StartDate = startDate, EndDate = endDate };
        }

        private List<int> GetTenantsWithAlerts(DateTime since)
        {
            return _tenantNotificationsRepository.GetAll()
                .Where(n => n.TenantId != null && n.CreationTime >= since)
                .Select(n => n.TenantId.Value)
                .Distinct()
                .ToList();
        }

        private List<UiUser> GetRecipients(int tenantId)
        {
            return _userManager.GetUsersWithPermission(ApplicationPermissionNames.AlertsView)
                .Where(u => u.TenantId == tenantId)
                .ToList();
        }

        private async Task SendToRecipientsAsync(int tenantId, string subject, string body)
        {
            foreach (var user in GetRecipients(tenantId).Where(u => UiNotificationDistributer.IsValidEmail(u.EmailAddress)))
            {
                try
                {
                    await TenantSmtpEmailSender.GetForTenant(tenantId).SendAsync(user.EmailAddress, subject, body);
                }
                catch (Exception exception)
                {
                    // One failed mail does not stop the others.
                    Logger.DebugFormat("Sending alert mail failed with ex: {0}", exception);
                }
            }
        }

        /// <summary>
        /// Compiles ~/Views/Templates/&lt;name&gt;.cshtml on first use, as the alert mails do.
        /// </summary>
        private static string RenderTemplate(string templateName, object model)
        {
            if (!Engine.Razor.IsTemplateCached(templateName, null))
            {
                var templateText = File.ReadAllText(Path.Combine(HostingEnvironment.MapPath("~/Views/Templates/") ?? "", templateName + ".cshtml"));
                Engine.Razor.Compile(templateText, templateName);
            }
            return Engine.Razor.Run(templateName, model: model);
        }
    }
}
