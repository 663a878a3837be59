using System;
using AutoMapper;
using MongoDB.Bson;
using NLog.Targets;
using UiPath.Orchestrator.Application.Dto.Logging;
using UiPath.Orchestrator.Application.Interfaces.Logs;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Logs.MongoDb;
using Xunit;

namespace Enterprise.Tests.P067
{
    public class OrchestratorMongoLogsModuleTests
    {
        [Fact]
        public void MongoReadTarget_ServesTheLogReadsFromItsCollection_WithTheLogMappings()
        {
            var target = MongoLogsHost.MongoTarget();
            using var host = new MongoLogsHost(target);

            var settings = host.IocManager.Resolve<OrchestratorMongoLogsModule>().MongoLoggingSettings;
            Assert.True(settings.LogRobotLogs);
            Assert.Equal((target.ConnectionString, target.DatabaseName, target.CollectionName),
                (settings.ConnectionString, settings.DatabaseName, settings.CollectionName));
            Assert.Equal(typeof(MongoLogsReader), host.IocManager.IocContainer.Kernel.GetHandler(typeof(ILogsReader)).ComponentModel.Implementation);
            Assert.NotNull(host.IocManager.Resolve<ILogsReader>());
            Assert.IsType<MongoLogsStore>(host.IocManager.Resolve<IMongoLogsStore>());

            var log = new MongoUiLog
            {
                BsonId = ObjectId.GenerateNewId(),
                Level = LogLevel.Warn,
                Message = "disk almost full",
                MachineName = "HOST-1",
                MachineId = 7,
                JobKey = Guid.NewGuid(),
                TimeStamp = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc)
            };
            var mapper = host.IocManager.Resolve<IMapper>();
            var dto = mapper.Map<LogDto>(log);
            var row = mapper.Map<LogReportableDto>(log);

            Assert.Equal((LogLevel.Warn, "disk almost full", "HOST-1", 7L, log.JobKey, log.TimeStamp),
                (dto.Level, dto.Message, dto.HostMachineName, dto.MachineId, dto.JobKey, dto.TimeStamp));
            Assert.Equal((LogLevel.Warn, "disk almost full", "HOST-1"), (row.Level, row.Message, row.HostMachineName));
        }

        [Fact]
        public void OtherReadTarget_LeavesTheLogReadsToOtherStores()
        {
            using var host = new MongoLogsHost(new FileTarget("logfile"));

            Assert.False(host.IocManager.Resolve<OrchestratorMongoLogsModule>().MongoLoggingSettings.LogRobotLogs);
            Assert.False(host.IocManager.IsRegistered<ILogsReader>());
            Assert.False(host.IocManager.IsRegistered<IMongoLogsStore>());
        }
    }
}
