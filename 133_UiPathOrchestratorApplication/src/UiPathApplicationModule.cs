using Abp.AutoMapper;
using Abp.Reflection.Extensions;
using Abp.Modules;
using Microsoft.AspNetCore.OData.Query;
using UiPath.Orchestrator.Application.Dto.CredentialStores;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Packages.Feeds;

namespace UiPath.Orchestrator.Application
{
    /// <summary>
    /// The application layer's module; modules that add services or mappings depend on it, and
    /// through it on the object-mapping module that builds the mapper from their configurators.
    /// </summary>
    [DependsOn(typeof(AbpAutoMapperModule))]
    public class UiPathApplicationModule : AbpModule
    {
        public override void PreInitialize()
        {
            // The services take a request's OData query options; the validation of service
            // arguments must not walk from them into the request.
            Configuration.Validation.IgnoredTypes.Add(typeof(ODataQueryOptions));

            // An accessible feed is answered as its feed with the address and folder it was found
            // through; a credential store host as its entity, both ways; a bucket's file and its
            // access link as they are; an audit log with its user's name and its entities; a robot with its execution
            // settings (JSON in the row), both ways; a user with the sessions it may open.
            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg =>
            {
                cfg.CreateMap<UiPackageFeed, PackageFeedDto>(AutoMapper.MemberList.None);
                cfg.CreateMap<FeedAssociation, PackageFeedDto>(AutoMapper.MemberList.None).IncludeMembers(a => a.Feed);
                cfg.CreateMap<UiCredentialStoreHost, CredentialStoreHostDto>().ReverseMap();
                cfg.CreateMap<Core.Model.Blobs.BlobFileInfo, Dto.Blobs.BlobFileDto>();
                cfg.CreateMap<Core.Model.Blobs.UiBlobFileAccessUri, Dto.Blobs.BlobFileAccessDto>();
                cfg.CreateMap<Core.Model.Audit.UiAuditLog, Dto.AuditLogDto>(AutoMapper.MemberList.None)
                    .ForMember(d => d.UserName, o => o.MapFrom(s => s.User != null ? s.User.UserName : null));
                cfg.CreateMap<Core.Model.Audit.UiAuditLogEntity, Dto.AuditLogEntityDto>(AutoMapper.MemberList.None);
                cfg.CreateMap<Core.Model.Robot.UiRobot, Dto.Robots.RobotDto>(AutoMapper.MemberList.None)
                    .ForMember(d => d.ExecutionSettings, o => o.MapFrom(s => s.ExecutionSettings == null ? null : new Dto.DynamicPropertiesDto { DynamicProperties = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(s.ExecutionSettings) }))
                    .ReverseMap()
                    .ForMember(s => s.Id, o => o.Ignore())
                    .ForMember(s => s.Machine, o => o.Ignore())
                    .ForMember(s => s.ExecutionSettings, o => o.MapFrom(d => d.ExecutionSettings == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(d.ExecutionSettings.DynamicProperties)));
                cfg.CreateMap<Core.Model.Authentication.UiUser, Users.Dto.UserDto>(AutoMapper.MemberList.None)
                    .ForMember(d => d.MayHaveUserSession, o => o.MapFrom(s => s.AllowedSessions.HasFlag(DataContracts.SessionTypes.User)))
                    .ForMember(d => d.MayHaveRobotSession, o => o.MapFrom(s => s.AllowedSessions.HasFlag(DataContracts.SessionTypes.Robot)));
            });
        }

        public override void Initialize()
        {
            // The application services, caches and handlers of this assembly, by the framework's
            // conventions; the background task handlers under their own types, as the other
            // modules register theirs.
            var assembly = typeof(UiPathApplicationModule).GetAssembly();
            IocManager.RegisterAssemblyByConvention(assembly);
            IocManager.IocContainer.Register(Castle.MicroKernel.Registration.Classes.FromAssembly(assembly).IncludeNonPublicTypes()
                .BasedOn<UiPath.Scheduler.Core.BackgroundTasks.IBackgroundTaskHandler>().WithServiceSelf().LifestyleTransient());

            // The auditors that the core's auditor factory creates keep what they collect in the
            // audit database store.
            IocManager.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<Interfaces.IAuditStore>()
                .ImplementedBy<Audit.AuditDatabaseStore>().Named("UiPath.Orchestrator.Application.AuditStore").LifestyleTransient(),
                Castle.MicroKernel.Registration.Component.For<Core.Audit.IAuditor>().ImplementedBy<Audit.Auditor>().LifestyleTransient());

            // The typed webhook events that the scheduler's trigger listener raises.
            IocManager.Register<Core.Webhooks.ITypedWebhookEvents, Webhooks.TypedWebhookEvents>(Abp.Dependency.DependencyLifeStyle.Transient);
        }
    }
}
