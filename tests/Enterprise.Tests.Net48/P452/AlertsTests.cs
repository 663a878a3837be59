using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.Domain.Uow;
using Abp.Notifications;
using Abp.Timing;
using UiPath.Core.Alerts;
using UiPath.Core.Alerts.Model;
using UiPath.Core.Enums;
using UiPath.Core.Model;
using UiPath.Core.Model.Authorization.Roles;
using UiPath.Core.Model.Users;
using UiPath.Core.Services.Alerts;
using UiPath.Core.Services.Authorization.Roles;
using UiPath.Core.Services.Users;
using Xunit;

namespace Enterprise.Tests.P452
{
    /// <summary>
    /// The alert jobs over in-memory repositories: not-responding robots are published, the
    /// distribution pass hands them to the users who may view alerts, and the mail summaries read
    /// what was distributed.
    /// </summary>
    public class AlertsTests
    {
        private readonly InMemoryRepository<UiSession> _sessions = new InMemoryRepository<UiSession>();
        private readonly InMemoryRepository<NotificationInfo, Guid> _notifications = new InMemoryRepository<NotificationInfo, Guid>();
        private readonly InMemoryRepository<TenantNotificationInfo, Guid> _tenantNotifications = new InMemoryRepository<TenantNotificationInfo, Guid>();
        private readonly InMemoryRepository<UserNotificationInfo, Guid> _userNotifications = new InMemoryRepository<UserNotificationInfo, Guid>();
        private readonly List<UserNotification> _sent = new List<UserNotification>();
        private readonly UnitOfWorkManager _unitOfWorkManager = new UnitOfWorkManager();
        private readonly UiNotificationPublisher _publisher;
        private readonly UiNotificationDistributer _distributer;
        private readonly AlertsManager _alerts;
        private readonly UiUser _viewer;

        public AlertsTests()
        {
            var roles = new InMemoryIntRepository<UiRole>();
            var users = new InMemoryRepository<UiUser>();
            var role = new UiRole(1, "Administrator", "Administrator")
            {
                Permissions = new List<RolePermissionSetting> { new RolePermissionSetting { Name = "Alerts.View" } }
            };
            roles.Insert(role);
            _viewer = users.Insert(new UiUser { TenantId = 1, UserName = "viewer", EmailAddress = "viewer@example.com", Roles = new List<UserRole> { new UserRole(1, 0, role.Id) } });
            users.Insert(new UiUser { TenantId = 1, UserName = "other", EmailAddress = "other@example.com", Roles = new List<UserRole>() });

            var userManager = new UserManager(
                new UserStore(users, new InMemoryRepository<UserLogin>(), new InMemoryRepository<UserRole>(), roles,
                    new InMemoryRepository<UserPermissionSetting>(), _unitOfWorkManager, new InMemoryRepository<UserClaim>()),
                new RoleManager(new RoleStore(roles, new InMemoryRepository<UserRole>(), new InMemoryRepository<RolePermissionSetting>()),
                    null, null, null, _unitOfWorkManager),
                null, _unitOfWorkManager, null, null, null, null, null, null, null, null);
            var store = new NotificationStore(_notifications, _tenantNotifications, _userNotifications);

            _publisher = new UiNotificationPublisher(store, SequentialGuidGenerator.Instance) { UnitOfWorkManager = _unitOfWorkManager };
            _distributer = new UiNotificationDistributer(store, userManager, _notifications)
            {
                UnitOfWorkManager = _unitOfWorkManager,
                RealTimeNotifier = new CapturingNotifier(_sent)
            };
            _alerts = new AlertsManager(_sessions, _tenantNotifications, _userNotifications, _publisher, userManager) { UnitOfWorkManager = _unitOfWorkManager };
        }

        private UiSession AddSession(long robotId, RobotState state, int minutesSinceReport)
        {
            return _sessions.Insert(new UiSession
            {
                TenantId = 1,
                RobotId = robotId,
                Robot = new UiRobot { Id = robotId, Name = "R" + robotId },
                State = state,
                ReportingTime = Clock.Now.AddMinutes(-minutesSinceReport)
            });
        }

        [Fact]
        public async Task A_robot_that_stopped_reporting_is_alerted_once_to_the_users_who_may_view_alerts()
        {
            var silent = AddSession(7, RobotState.Available, 10);
            var reporting = AddSession(8, RobotState.Busy, 0);
            AddSession(9, RobotState.Disconnected, 10);

            await _alerts.DetectNotRespondingRobotsAsync();

            var stored = Assert.Single(_notifications.Items);
            Assert.Equal(RobotStatusNotification.RobotStatusNotRespondingKey, stored.NotificationName);
            Assert.Equal(NotificationSeverity.Error, stored.Severity);
            Assert.Equal(RobotState.Unknown, silent.State);
            Assert.Equal(RobotState.Busy, reporting.State);

            _distributer.Distribute();

            Assert.Empty(_notifications.Items);
            var userNotification = Assert.Single(_userNotifications.Items);
            Assert.Equal(_viewer.Id, userNotification.UserId);
            Assert.Equal(UserNotificationState.Unread, userNotification.State);
            var sent = Assert.Single(_sent);
            Assert.Equal("#robot R7 is unresponsive", ((NotificationWithMessageData)sent.Notification.Data).Message);

            // Marked unknown, the robot is not reported again until it reports.
            await _alerts.DetectNotRespondingRobotsAsync();
            Assert.Empty(_notifications.Items);
        }

        [Fact]
        public async Task The_mail_summaries_count_the_users_alerts_and_list_the_errors_with_their_messages()
        {
            using (_unitOfWorkManager.Begin())
            {
                var users = new[] { new UserIdentifier(1, _viewer.Id) };
                foreach (var state in new[] { JobState.Faulted, JobState.Successful, JobState.Faulted })
                {
                    var data = new JobStatusNotificationData { JobId = 1, State = state, ProcessName = "P", RobotName = "R" };
                    await _publisher.PublishAsync(data.GetTitle(), data, data.GetEntityIdentifier(), data.GetSeverity(), users);
                }
            }
            _distributer.Distribute();

            var summary = _alerts.GetDailySummary(_viewer.Id);
            Assert.Equal(2, summary.FaultedJobs);
            Assert.Equal(1, summary.SucceededJobs);
            Assert.Equal(0, summary.OfflineRobots);

            var errors = _alerts.GetErrorSummary(_viewer.Id, Clock.Now - AlertsManager.ErrorMailPeriod, Clock.Now.AddMinutes(1));
            Assert.Equal(2, errors.Count);
            Assert.All(errors.Items, item => Assert.Equal("#job for #process P on #robot R failed", item.Message));
            Assert.Equal(0, _alerts.GetErrorSummary(_viewer.Id + 1, Clock.Now.AddHours(-1), Clock.Now.AddMinutes(1)).Count);
        }

        [Fact]
        public void A_stored_alert_is_read_back_as_its_own_type_with_its_message()
        {
            var data = new RobotStatusNotification { RobotId = 3, RobotName = "R3", State = RobotState.Disconnected };
            var info = new NotificationInfo { Data = Newtonsoft.Json.JsonConvert.SerializeObject(data), DataTypeName = data.GetType().AssemblyQualifiedName };

            var read = Assert.IsType<RobotStatusNotification>(NotificationWithMessageData.FromEntity(info));

            Assert.Equal("#robot R3  disconnected", read.Message);
            Assert.Equal(NotificationSeverity.Fatal, read.GetSeverity());
            Assert.Null(NotificationWithMessageData.FromEntity(new NotificationInfo { Data = "{}", DataTypeName = typeof(NotificationData).AssemblyQualifiedName }));
        }

        private sealed class CapturingNotifier : IRealTimeNotifier
        {
            private readonly List<UserNotification> _sent;

            public CapturingNotifier(List<UserNotification> sent) { _sent = sent; }

            public Task SendNotificationsAsync(UserNotification[] userNotifications)
            {
                _sent.AddRange(userNotifications);
                return Task.FromResult(0);
            }
        }
    }
}
