using System;
using System.Linq;
using Abp.Domain.Uow;
using Abp.Events.Bus;
using Abp.MultiTenancy;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Core.Model.License;
using UiPath.Orchestrator.DataContracts;
using Xunit;

namespace Enterprise.Tests.P067
{
    /// <summary>
    /// Licence changes published on the event bus become robot-licence log entries once the unit
    /// of work that made them completes.
    /// </summary>
    public class RobotLicenseLogsEventHandlerTests : IDisposable
    {
        private readonly MongoLogsHost _host = new MongoLogsHost(MongoLogsHost.MongoTarget());
        private readonly IEventBus _eventBus;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public RobotLicenseLogsEventHandlerTests()
        {
            _host.TenantStore.Tenants[3] = new TenantInfo(3, "acme");
            _eventBus = _host.IocManager.Resolve<IEventBus>();
            _unitOfWorkManager = _host.IocManager.Resolve<IUnitOfWorkManager>();
        }

        public void Dispose() => _host.Dispose();

        private static UiRobotLicense License(long robotId, int tenantId = 3) => new UiRobotLicense
        {
            RobotId = robotId,
            RobotType = RobotType.Unattended,
            Slots = 2,
            TenantId = tenantId,
            Timestamp = new DateTime(2024, 2, 1)
        };

        [Fact]
        public void LicenceChanges_AreLoggedPerLicence_WhenTheUnitOfWorkCompletes()
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            {
                _eventBus.Trigger(new RobotLicenseEventData(new[] { License(10), License(11) }, new[] { License(12) }));
                Assert.Empty(_host.Logger.Written);
                unitOfWork.Complete();
            }

            var entries = _host.Logger.Written;
            Assert.Equal(new object[] { (10L, "Insert"), (11L, "Insert"), (12L, "Delete") },
                entries.Select(e => (object)((long)e["robotId"], (string)e["action"])));
            var first = entries[0];
            Assert.Equal(("RobotLicenses", "acme", 3, RobotType.Unattended, 2, new DateTime(2024, 2, 1), NLog.LogLevel.Debug),
                (first.ComponentId, first["tenantName"], first["tenantId"], first["robotType"], first["slots"], first["startDate"], first.LogLevel));
            Assert.Contains("RobotLicenses", first.Message);
            Assert.Equal(first.TimeStamp, entries[1].TimeStamp);
            Assert.All(entries, e => Assert.Equal(e.TimeStamp, e["endDate"]));
        }

        [Fact]
        public void LicenceChanges_OfAnUnknownTenantOrOfNoLicence_AreNotLogged()
        {
            _eventBus.Trigger(new RobotLicenseEventData(new[] { License(10, tenantId: 9) }, null));
            _eventBus.Trigger(new RobotLicenseEventData(null, null));

            Assert.Empty(_host.Logger.Written);
            Assert.Equal(1, _host.TenantStore.Lookups);
        }

        [Fact]
        public void LicenceChange_IsARelease_WhenItHasAnEndDate()
        {
            _eventBus.Trigger(new RobotLicenseLogEventData { TenantId = 3, RobotId = 5, Slots = 1, StartDate = new DateTime(2024, 1, 1) });
            _eventBus.Trigger(new RobotLicenseLogEventData { TenantId = 3, RobotId = 5, Slots = 1, EndDate = new DateTime(2024, 3, 1) });
            _eventBus.Trigger(new RobotLicenseLogEventData { TenantId = 9, RobotId = 6 });

            Assert.Equal(new (string, string, object)[] { ("Insert", "acme", null), ("Delete", "acme", new DateTime(2024, 3, 1)) },
                _host.Logger.Written.Select(e => ((string)e["action"], (string)e["tenantName"], e["endDate"])));
        }

        [Fact]
        public void LicenceEntry_ThatFailsToBeWritten_IsReported_AndTheOthersAreStillWritten()
        {
            _host.Logger.FailWhen = entry => (long)entry["robotId"] == 10;

            _eventBus.Trigger(new RobotLicenseEventData(new[] { License(10), License(11) }, null));

            Assert.Equal(11L, Assert.Single(_host.Logger.Written)["robotId"]);
            Assert.IsType<InvalidOperationException>(Assert.Single(_host.Logger.Errors).Exception);
        }
    }
}
