/*
 * Switches robot log reading to MongoDB when the configured read target is an NLog MongoTarget.
 * PreInitialize copies that target's connection data into MongoLoggingSettings and adds the
 * AutoMapper mappings. Initialize then registers the store, the reader and the licence event
 * handler. For any other read target, LogRobotLogs stays false and neither phase registers
 * anything.
 */
using AutoMapper;
using Abp.AutoMapper;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Application;
using UiPath.Orchestrator.Application.Dto.Logging;
using UiPath.Orchestrator.Application.Interfaces.Logs;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.DataContracts;
using NLog.Mongo;

namespace UiPath.Orchestrator.Logs.MongoDb
{
    [DependsOn(typeof(UiPathApplicationModule))]
    public sealed class OrchestratorMongoLogsModule : AbpModule
    {
        public MongoLoggingSettings MongoLoggingSettings { get; private set; }

        public override void PreInitialize()
        {
            // The settings object is always created, so Initialize can read LogRobotLogs without a
            // null check.
            MongoLoggingSettings = new MongoLoggingSettings();
            
            var logOptions = IocManager.Resolve<LogReaderConfiguration>();
            if (logOptions.ReadTarget is MongoTarget mongoTarget)
            {
                MongoLoggingSettings.LogRobotLogs = true;
                MongoLoggingSettings.ConnectionString = mongoTarget.ConnectionString;
                MongoLoggingSettings.DatabaseName = mongoTarget.DatabaseName;
                MongoLoggingSettings.CollectionName = mongoTarget.CollectionName;
            }

            if (MongoLoggingSettings.LogRobotLogs)
            {
                Configuration.Modules.AbpAutoMapper().Configurators.Add(AddLogDtoMapping);
            }
        }

        public override void Initialize()
        {
            if (MongoLoggingSettings.LogRobotLogs)
            {
                // Both services are singletons marked IsDefault, so they take precedence over
                // other registrations of the same interfaces; the store gets this module's
                // settings instance through Dependency.OnValue.
                IocManager.IocContainer.Register(
                Component.For<IMongoLogsStore>()
                    .ImplementedBy<MongoLogsStore>()
                    .DependsOn(Dependency.OnValue<MongoLoggingSettings>(MongoLoggingSettings))
                    .IsDefault()
                    .LifestyleSingleton(),

                Component.For<ILogsReader>()
                    .ImplementedBy<MongoLogsReader>()
                    .IsDefault()
                    .LifestyleSingleton(),

                // Registering the handler subscribes it to the licence events on the event bus.
                Component.For<RobotLicenseLogsEventHandler>()
                    .LifestyleTransient());
            }
        }

        private static void AddLogDtoMapping(IMapperConfigurationExpression cfg)
        {
            // MemberList.None skips validation of unmapped members. Members map by name, except
            // HostMachineName, which is taken from MachineName.
            cfg.CreateMap<MongoUiLog, LogDto>(MemberList.None)
                .ForMember(x => x.HostMachineName, src => src.MapFrom(entity => entity.MachineName));

            cfg.CreateMap<MongoUiLog, LogReportableDto>(MemberList.None)
                .ForMember(x => x.HostMachineName, src => src.MapFrom(entity => entity.MachineName));
        }
    }
}
