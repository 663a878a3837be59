using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Net.Mail;
using Abp.Notifications;
using Abp.Timing;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Alerts;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Model.Email;
using UiPath.Orchestrator.Core.Model.License;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Authorization.Roles;
using UiPath.Orchestrator.Core.Services.Licenses;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Core.Services.Alerts
{
    /// <summary>
    /// The alert mails of the system jobs: to each user who may view alerts, the alerts stored for
    /// them in the last day (daily) or the error alerts of the last period (periodic), listed in the
    /// error summary; to the host's and the tenants' administrators, the licence that is about to
    /// expire. Each mail is rendered from its template and sent within the alert mail timeout; a
    /// mail that fails is logged and the others go on.
    /// </summary>
    public class AlertMailsManager : DomainServiceBase
    {
        /// <summary>
        /// The permission to view alerts (the older version's "Alerts.View").
        /// </summary>
        public const string AlertsViewPermission = "Alerts.View";

        /// <summary>
        /// The alerts listed in one mail, the latest first (the summary template's example: 20 rows
        /// listed, the others counted).
        /// </summary>
        public const int MaxListedAlerts = 20;

        /// <summary>
        /// The period that the periodic error mail covers: the job's schedule (every 10 minutes).
        /// </summary>
        public static readonly TimeSpan PeriodicErrorMailPeriod = TimeSpan.FromMinutes(10);

        /// <summary>
        /// How long before its end a licence is mailed about: 30 days, fixed (no setting changes it).
        /// </summary>
        public static readonly TimeSpan LicenseExpirationWarningPeriod = TimeSpan.FromDays(30);

        private readonly IRepository<UserNotificationInfo, Guid> _userNotifications;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotifications;
        private readonly IRepository<UiUser, long> _users;
        private readonly IRepository<UiRole, int> _roles;
        private readonly IRepository<UserRole, long> _userRoles;
        private readonly IRepository<UiTenant, int> _tenants;
        private readonly ILicenseManager _licenseManager;
        private readonly IHostLicenseManager _hostLicenseManager;
        private readonly IPermissionChecker _permissionChecker;
        private readonly IEmailTemplateRenderer _renderer;
        private readonly IEmailSender _emailSender;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IIocResolver _iocResolver;

        public AlertMailsManager(
            IRepository<UserNotificationInfo, Guid> userNotifications,
            IRepository<TenantNotificationInfo, Guid> tenantNotifications,
            IRepository<UiUser, long> users,
            IRepository<UiRole, int> roles,
            IRepository<UserRole, long> userRoles,
            IRepository<UiTenant, int> tenants,
            ILicenseManager licenseManager,
            IHostLicenseManager hostLicenseManager,
            IPermissionChecker permissionChecker,
            IEmailTemplateRenderer renderer,
            IEmailSender emailSender,
            ISettingsProvider settingsProvider,
            IIocResolver iocResolver)
        {
            _userNotifications = userNotifications;
            _tenantNotifications = tenantNotifications;
            _users = users;
            _roles = roles;
            _userRoles = userRoles;
            _tenants = tenants;
            _licenseManager = licenseManager;
            _hostLicenseManager = hostLicenseManager;
            _permissionChecker = permissionChecker;
            _renderer = renderer;
            _emailSender = emailSender;
            _settingsProvider = settingsProvider;
            _iocResolver = iocResolver;
        }

        public virtual Task SendDailyMailsAsync() => SendAlertSummariesAsync(Clock.Now.AddDays(-1), NotificationSeverity.Info);

        public virtual Task SendPeriodicErrorMailsAsync() => SendAlertSummariesAsync(Clock.Now - PeriodicErrorMailPeriod, NotificationSeverity.Error);

        /// <summary>
        /// The host's licence to the host's administrators, each active tenant's to its own, when it
        /// is registered, not expired and ends within the warning period. The licence manager
        /// answers with no licence where none can be shown valid: then nothing is sent.
        /// </summary>
        public virtual async Task SendLicenseExpirationMailsAsync()
        {
            using var unitOfWork = UnitOfWorkManager.Begin();
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
            {
                await SendLicenseExpirationMailAsync(null, null, await _hostLicenseManager.GetActiveHostLicenseAsync());
                foreach (var tenant in _tenants.GetAllList(t => t.IsActive))
                {
                    await SendLicenseExpirationMailAsync(tenant.Id, tenant.Name, await _licenseManager.GetLicenseAsync(tenant.Id));
                }

                await unitOfWork.CompleteAsync();
            }
        }

        private async Task SendLicenseExpirationMailAsync(int? tenantId, string tenantName, LicenseModel license)
        {
            if (license == null || license.Unregistred || license.IsExpired || license.ExpireDate == null
                || license.ExpireDate > Clock.Now + LicenseExpirationWarningPeriod)
            {
                return;
            }

            var adminRole = tenantId == null ? StaticRoleNames.Host.Admin : StaticRoleNames.Tenants.Admin;
            var admins = from role in _roles.GetAll()
                         where role.TenantId == tenantId && role.Name == adminRole
                         join userRole in _userRoles.GetAll() on role.Id equals userRole.RoleId
                         join user in _users.GetAll() on userRole.UserId equals user.Id
                         select user;
            foreach (var admin in admins.ToList().Where(HasValidEmail))
            {
                var model = new LicenseExpirationEmailViewModel { Name = admin.Name, TenantName = tenantName, ExpireDate = license.ExpireDate.Value };
                await SendAsync(admin, Resource.Alerts_LicenseExpirationEmailTitle, "LicenseExpirationEmail", model);
            }
        }

        /// <summary>
        /// Each user with alerts of the given severity or above stored since the date, who may view
        /// alerts and has a valid e-mail address, gets them in one summary.
        /// </summary>
        private async Task SendAlertSummariesAsync(DateTime since, NotificationSeverity minimumSeverity)
        {
            using var unitOfWork = UnitOfWorkManager.Begin();
            using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant))
            {
                var endDate = Clock.Now;
                var alerts = (from userNotification in _userNotifications.GetAll()
                              join notification in _tenantNotifications.GetAll() on userNotification.TenantNotificationId equals notification.Id
                              where notification.CreationTime >= since && notification.CreationTime < endDate && notification.Severity >= minimumSeverity
                              select new { userNotification.UserId, notification }).ToList();
                var messageProviders = _iocResolver.ResolveAll<INotificationMessageProvider>().OrderBy(p => p.IsFallback).ToList();
                var userIds = alerts.Select(a => a.UserId).Distinct().ToList();
                var users = (await _users.GetAllListAsync(u => userIds.Contains(u.Id))).ToDictionary(u => u.Id);
                foreach (var userAlerts in alerts.GroupBy(a => a.UserId))
                {
                    if (!users.TryGetValue(userAlerts.Key, out var user) || !HasValidEmail(user) || !await _permissionChecker.IsGrantedAsync(new UserIdentifier(user.TenantId, user.Id), AlertsViewPermission))
                    {
                        continue;
                    }

                    var items = userAlerts.Select(a => a.notification).OrderByDescending(n => n.CreationTime).Take(MaxListedAlerts)
                        .Select(n => new PeriodicErrorSummaryItem { CreationTime = n.CreationTime, Message = GetMessage(n, messageProviders) }).ToList();
                    var model = new PeriodicErrorSummaryViewModel { StartDate = since, EndDate = endDate, Count = userAlerts.Count(), Items = items };
                    await SendAsync(user, Resource.Alerts_PeriodicErrorEmailTitle, "PeriodicErrorSummary", model);
                }

                await unitOfWork.CompleteAsync();
            }
        }

        /// <summary>
        /// The alert's text from the message providers (in order: the fallback last); its name where
        /// none formats it.
        /// </summary>
        private static string GetMessage(TenantNotificationInfo notification, IEnumerable<INotificationMessageProvider> messageProviders)
        {
            var type = notification.DataTypeName == null ? null : Type.GetType(notification.DataTypeName);
            if (type != null && notification.Data != null)
            {
                var data = JObject.Parse(notification.Data);
                foreach (var provider in messageProviders)
                {
                    var message = provider.GetLocalizedMessage(data, type, null);
                    if (message != null)
                    {
                        return message;
                    }
                }
            }

            return notification.NotificationName;
        }

        private async Task SendAsync<TModel>(UiUser user, string subject, string templateName, TModel model)
        {
            try
            {
                var body = await _renderer.RenderAsync(templateName, model);
                await _emailSender.SendAsync(user.EmailAddress, subject, body).WaitAsync(_settingsProvider.SendAlertMailTimeout());
            }
            catch (Exception exception)
            {
                Logger.Error($"The alert mail '{subject}' to user {user.Id} was not sent.", exception);
            }
        }

        private static bool HasValidEmail(UiUser user) => MailAddress.TryCreate(user.EmailAddress, out _);
    }
}
