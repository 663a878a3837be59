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
    /// The alert jobs: robots that stopped reporting become "not responding" alerts; to each user
    /// who may view alerts, the alerts distributed to them in the last day are mailed as a summary,
    /// and the error alerts of the last period as a list.
    /// </summary>
    public class AlertsManager : DomainServiceBase
    {
        /// <summary>
        /// The period that one periodic error mail covers, ending when it is sent.
        /// </summary>
        public static readonly TimeSpan ErrorMailPeriod = TimeSpan.FromHours(1);

        private readonly IUiPathRepository<UiSession> _sessionsRepository;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotificationsRepository;
        private readonly IRepository<UserNotificationInfo, Guid> _userNotificationsRepository;
        private readonly INotificationPublisher _notificationPublisher;
        private readonly UserManager _userManager;

        public AlertsManager(
            IUiPathRepository<UiSession> sessionsRepository,
            IRepository<TenantNotificationInfo, Guid> tenantNotificationsRepository,
            IRepository<UserNotificationInfo, Guid> userNotificationsRepository,
            INotificationPublisher notificationPublisher,
            UserManager userManager)
        {
            _sessionsRepository = sessionsRepository;
            _tenantNotificationsRepository = tenantNotificationsRepository;
            _userNotificationsRepository = userNotificationsRepository;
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
        /// Each user who may view alerts gets the counts of their alerts of the last day, when alert
        /// mails are on.
        /// </summary>
        public virtual async Task SendDailyMailAsync()
        {
            if (!ConfigurationReader.SendEmailAlerts)
                return;

            using (var uow = UnitOfWorkManager.Begin())
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.MustHaveTenant, AbpDataFilters.MayHaveTenant))
            {
                foreach (var user in GetMailRecipients())
                {
                    await SendMailAsync(user, "Daily alerts summary", RenderTemplate("DailyAlerts", GetDailySummary(user.Id)));
                }

                await uow.CompleteAsync();
            }
        }

        /// <summary>
        /// Each user who may view alerts and had error or fatal alerts in the last period gets them
        /// listed, when alert mails are on.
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
                foreach (var user in GetMailRecipients())
                {
                    var summary = GetErrorSummary(user.Id, startDate, endDate);
                    if (summary.Count > 0)
                        await SendMailAsync(user, "Error alerts", RenderTemplate("ErrorAlerts", summary));
                }

                await uow.CompleteAsync();
            }
        }

        /// <summary>
        /// The user's alerts of the last day, counted by title.
        /// </summary>
        public AlertsSummary GetDailySummary(long userId)
        {
            var since = Clock.Now.AddDays(-1);
            var stats = GetUserAlerts(userId)
                .Where(n => n.CreationTime >= since)
                .GroupBy(n => n.NotificationName)
                .ToDictionary(g => g.Key, g => g.Count());
            return new AlertsSummary(stats);
        }

        /// <summary>
        /// The user's error and fatal alerts from startDate up to endDate, newest first.
        /// </summary>
        public ErrorEmailSummary GetErrorSummary(long userId, DateTime startDate, DateTime endDate)
        {
            var items = GetUserAlerts(userId)
                .Where(n => n.CreationTime >= startDate && n.CreationTime < endDate && n.Severity >= NotificationSeverity.Error)
                .OrderByDescending(n => n.CreationTime)
                .ToList()
                .Select(n => new ErrorEmailItem { Data = n.Data, DataTypeName = n.DataTypeName, CreationTime = n.CreationTime, Severity = n.Severity })
                .ToList();
            return new ErrorEmailSummary { Items = items, Count = items.Count, StartDate = startDate, EndDate = endDate };
        }

        /// <summary>
        /// The alerts that were distributed to the user.
        /// </summary>
        private IQueryable<TenantNotificationInfo> GetUserAlerts(long userId)
        {
            return from userNotification in _userNotificationsRepository.GetAll()
                   where userNotification.UserId == userId
                   join notification in _tenantNotificationsRepository.GetAll() on userNotification.TenantNotificationId equals notification.Id
                   select notification;
        }

        private List<UiUser> GetMailRecipients()
        {
            return _userManager.GetUsersWithPermission(ApplicationPermissionNames.AlertsView)
                .Where(u => UiNotificationDistributer.IsValidEmail(u.EmailAddress))
                .ToList();
        }

        private List<UiUser> GetRecipients(int tenantId)
        {
            return _userManager.GetUsersWithPermission(ApplicationPermissionNames.AlertsView)
                .Where(u => u.TenantId == tenantId)
                .ToList();
        }

        private async Task SendMailAsync(UiUser user, string subject, string body)
        {
            try
            {
                await TenantSmtpEmailSender.GetForTenant(user.TenantId ?? 0).SendAsync(user.EmailAddress, subject, body);
            }
            catch (Exception exception)
            {
                // One failed mail does not stop the others.
                Logger.DebugFormat("Sending alert mail failed with ex: {0}", exception);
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
