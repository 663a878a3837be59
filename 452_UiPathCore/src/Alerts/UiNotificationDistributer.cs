/*
 * Delivers stored notifications to the users who hold the Alerts.View permission. Distribute takes
 * pending notifications oldest first and runs DistributeAsync for each in a new unit of work.
 * DistributeAsync sets the tenant, writes a tenant notification plus one user notification per
 * user, and deletes the source notification. It then rebuilds each user's alert payload, mails
 * Error and Fatal alerts when mail alerts are on and the address qualifies, and pushes everything
 * through RealTimeNotifier.
 */
using Abp;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.Domain.Repositories;
using Abp.Notifications;
using Abp.Threading;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Alerts.Model;
using UiPath.Core.EmailSender;
using UiPath.Core.Model.Users;
using UiPath.Core.Resources;
using UiPath.Core.Services;
using UiPath.Core.Services.Users;

namespace UiPath.Core.Alerts
{
    public class UiNotificationDistributer : DomainServiceBase, INotificationDistributer
    {
        private readonly INotificationStore _notificationStore;
        private readonly UserManager _userManager;
        private readonly IRepository<NotificationInfo, Guid> _notificationRepository;

        /// <summary>
        /// This starts as NullRealTimeNotifier.Instance, which sends nothing until the container or
        /// a caller assigns a real notifier.
        /// </summary>
        public IRealTimeNotifier RealTimeNotifier { get; set; }

        public UiNotificationDistributer(
            INotificationStore notificationStore,
            UserManager userManager,
            IRepository<NotificationInfo, Guid> notificationRepository)
        {
            _notificationStore = notificationStore;
            _userManager = userManager;
            _notificationRepository = notificationRepository;
            RealTimeNotifier = NullRealTimeNotifier.Instance;
        }
        /// <summary>
        /// One pass of the distribution job: every stored notification, oldest first, is
        /// distributed in a unit of work of its own; one that fails is logged and the rest go on.
        /// </summary>
        public virtual void Distribute()
        {
            // Only ids are loaded up front, and each notification is read again inside its own
            // unit of work. One that is already gone by then is logged as a warning and skipped.
            var notificationIds = _notificationRepository.GetAll().OrderBy(n => n.CreationTime).Select(n => n.Id).ToList();
            foreach (var notificationId in notificationIds)
            {
                try
                {
                    // If DistributeAsync throws, Complete is skipped for that notification only;
                    // the error is logged and the loop moves to the next id.
                    using (var uow = UnitOfWorkManager.Begin(System.Transactions.TransactionScopeOption.RequiresNew))
                    {
                        // RunSync blocks this synchronous loop until the async distribution of one
                        // notification has finished.
                        AsyncHelper.RunSync(() => DistributeAsync(notificationId));
                        uow.Complete();
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception.ToString());
                }
            }
        }

        [UnitOfWork(System.Transactions.TransactionScopeOption.Suppress)]
        public virtual async Task DistributeAsync(Guid notificationId)
        {
            var notificationInfo = await _notificationStore.GetNotificationOrNullAsync(notificationId);
            if (notificationInfo == null)
            {
                Logger.Warn("NotificationDistributionJob can not continue since could not found notification by id: " + notificationId);
                return;
            }
            var tenantId = 0;
            // TenantIds is a string. When it parses as one integer, that tenant is set on the unit
            // of work. For null, empty or a list such as "1,2", tenantId stays 0 and the current
            // tenant is not changed, but 0 is still used for the user identifiers and the SMTP
            // sender.
            if (int.TryParse(notificationInfo.TenantIds, out tenantId))
            {
                UnitOfWorkManager.Current.SetTenantId(tenantId);
            }
            var users = GetUsers(notificationInfo);
            // Indexes the users by id so that each user notification can find its recipient's
            // email address. Duplicate ids from GetUsers would make ToDictionary throw.
            var usersDictionary = users.ToDictionary(u => u.Id, u => u);
            var userNotifications = await SaveUserNotifications(users.Select(x => new UserIdentifier(tenantId, x.Id)).ToArray(), notificationInfo);

            // The source notification is deleted before delivery. Errors from the delivery below
            // are caught and logged in this method rather than passed up to Distribute.
            await _notificationStore.DeleteNotificationAsync(notificationInfo);
            try
            {
                userNotifications.ForEach(
                    (async (Abp.Notifications.UserNotification notification) =>
                    {
                        // Deserializes the raw JSON as the CLR type named on the user
                        // notification's data and gives it its Message. It then swaps this in, so
                        // real-time recipients get the alert's own type with Message filled.
                        var data = JsonConvert.DeserializeObject(notificationInfo.Data, Type.GetType(notification.Notification.Data.Type));
                        var alertResult = data as NotificationWithMessageData;
                        alertResult.CreateMessage();

                        notification.Notification.Data = alertResult;

                        // Mail goes out only when SendEmailAlerts is on, the severity is Error or
                        // Fatal, and the recipient's address passes IsValidEmail. A Warn queue
                        // alert, or a user with an @autogen.com address, gets only the real-time
                        // notification.
                        if (!ConfigurationReader.SendEmailAlerts
                        || (notification.Notification.Severity != NotificationSeverity.Error
                        && notification.Notification.Severity != NotificationSeverity.Fatal)
                        || !IsValidEmail(usersDictionary[notification.UserId].EmailAddress))
                            return;

                        try
                        {
                            var body = alertResult.GetEmailBody();
                            var subject = alertResult.GetEmailSubject();

                            // A failed send is logged at debug level; it does not reach the outer
                            // catch or stop the other recipients.
                            await TenantSmtpEmailSender.GetForTenant(tenantId).SendAsync(usersDictionary[notification.UserId].EmailAddress, subject, body);
                        }
                        catch (Exception exception)
                        {
                            Logger.DebugFormat("Sending alert mail failed with ex: {0}", exception);
                        }
                    }));
                await RealTimeNotifier.SendNotificationsAsync(userNotifications.ToArray());
            }
            catch (Exception x)
            {
                Logger.Error(new Core.Logging.LogContextData("UiNotification", tenantId), x.ToString());
            }
        }
        [UnitOfWork(System.Transactions.TransactionScopeOption.Suppress)]
        protected virtual IEnumerable<UiUser> GetUsers(NotificationInfo notificationInfo)
        {
            // The notification itself is not consulted: every user with the Alerts.View permission
            // receives every notification.
            return _userManager.GetUsersWithPermission("Alerts.View");
        }
        [UnitOfWork(System.Transactions.TransactionScopeOption.Suppress)]
        protected virtual async Task<List<UserNotification>> SaveUserNotifications(UserIdentifier[] users, NotificationInfo notificationInfo)
        {
            var userNotifications = new List<UserNotification>();

            // For each tenant group, the tenant notification is inserted and saved first so that
            // its generated Id exists before the user rows reference it. The user rows are then
            // saved in a second SaveChanges. DistributeAsync passes a single tenantId, so there is
            // one group, or none when no user qualifies.
            foreach (var tenantGroup in users.GroupBy(user => user.TenantId))
            {
                var tenantNotificationInfo = new TenantNotificationInfo(tenantGroup.Key, notificationInfo);
                await _notificationStore.InsertTenantNotificationAsync(tenantNotificationInfo);
                await UnitOfWorkManager.Current.SaveChangesAsync();

                var tenantNotification = tenantNotificationInfo.ToTenantNotification();

                foreach (var user in tenantGroup)
                {
                    var userNotification = new UserNotificationInfo
                    {
                        TenantId = tenantGroup.Key,
                        UserId = user.UserId,
                        TenantNotificationId = tenantNotificationInfo.Id,
                        State = tenantNotificationInfo.Severity >= NotificationSeverity.Error ? UserNotificationState.Unread : UserNotificationState.Read,

                    };
                    await _notificationStore.InsertUserNotificationAsync(userNotification);
                    userNotifications.Add(userNotification.ToUserNotification(tenantNotification));
                }

                await UnitOfWorkManager.Current.SaveChangesAsync();
            }
            return userNotifications;
        }
        internal static bool IsValidEmail(string emailAddress)
        {
            // Null or empty addresses, and any address ending in "@autogen.com", are rejected. The
            // suffix check is case-sensitive, so "@AUTOGEN.COM" passes.
            return !String.IsNullOrEmpty(emailAddress) && !emailAddress.EndsWith("@autogen.com");
        }
    }
}
