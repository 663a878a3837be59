/*
 * Startup module for the core assembly. In PreInitialize it configures auditing, settings, the
 * Zero entity types, multi-tenancy, localization, role management and permissions. In Initialize
 * it registers the assembly's services and a default notification distributer, and loads the Razor
 * layout template. ABP runs PreInitialize before Initialize, so the configuration is in place
 * before services are registered.
 */
using System.IO;
using System.Reflection;
using Abp.Application.Features;
using Abp.Localization.Dictionaries;
using Abp.Localization.Dictionaries.Xml;
using Abp.Modules;
using Abp.Notifications;
using Abp.Zero;
using Abp.Zero.Configuration;
using RazorEngine;
using RazorEngine.Templating;
using UiPath.Authorization;
using UiPath.Core.Alerts;
using UiPath.Core.Model.Authorization.Roles;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Model.Users;
using UiPath.Core.Services.Authorization.Roles;
using UiPath.Core.Services.Configuration;

namespace UiPath
{
    /// <summary>
    /// This module depends on the Zero core module, so that module is loaded first and
    /// Modules.Zero() has something to configure.
    /// </summary>
    [DependsOn(typeof (AbpZeroCoreModule))]
    public class UiPathCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.Auditing.IsEnabledForAnonymousUsers = true;

            Configuration.Settings.Providers.Add<UiSettingProvider>();

            // Tells Zero which concrete types to use for tenants, roles and users.
            Configuration.Modules.Zero().EntityTypes.Tenant = typeof (UiTenant);
            Configuration.Modules.Zero().EntityTypes.Role = typeof (UiRole);
            Configuration.Modules.Zero().EntityTypes.User = typeof (UiUser);

            Configuration.MultiTenancy.IsEnabled = true;
            // The texts come from XML files embedded in this assembly, under the given resource
            // namespace.
            Configuration.Localization.Sources.Add(
                new DictionaryBasedLocalizationSource(UiPathConsts.LocalizationSourceName,
                                                      new XmlEmbeddedFileLocalizationDictionaryProvider(
                                                          Assembly.GetExecutingAssembly(),
                                                          "UiPath.Core.Services.Localization.Source")));
            // A key with no translation is returned as plain text, not wrapped in brackets.
            Configuration.Localization.WrapGivenTextIfNotFound = false;

            AppRoleConfig.Configure(Configuration.Modules.Zero().RoleManagement);

            Configuration.Authorization.Providers.Add<UiPathAuthorizationProvider>();
        }

        public override void Initialize()
        {
            // Registers this assembly's services with the container by naming convention.
            IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());

            // Register custom notification distributer
            IocManager.IocContainer.Register(
                Castle.MicroKernel.Registration.Component.For<INotificationDistributer>()
                    .ImplementedBy<UiNotificationDistributer>().Named("UiNotificationDistributer").IsDefault()
                    .LifestyleTransient());

            Configuration.Notifications.Providers.Add<UiAlertProvider>();

            // Razor Layout parsing
            var layoutText = File.ReadAllText(Path.Combine(System.Web.Hosting.HostingEnvironment.MapPath("~/Views/Templates/") ?? "", "Layout.cshtml"));
            // The layout is added under the name "layout" before any template is compiled.
            Engine.Razor.AddTemplate("layout", layoutText);
        }
    }
}
