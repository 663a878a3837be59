using UiPath.IdentityServer.Application.Directory;
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Managers;
using UiPath.IdentityServer.Application.Managers.Interfaces;
using UiPath.IdentityServer.Application.Plugins;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Application.Validators;
using UiPath.IdentityServer.Application.Validators.Interfaces;
using UiPath.IdentityServer.Application.Validators.SettingValidator;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Infrastructure.Repositories;

namespace UiPath.IdentityServer.Application
{
    /// <summary>
    /// Registers the application services that the web program's controllers and handlers use.
    /// The directory adapter plug-ins named in the settings are loaded when the manager is first
    /// resolved.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddApplicationServices(this IServiceCollection services, AppSettings settings, IHostEnvironment environment)
        {
            services.AddSingleton<IDirectoryAdapterManager>(provider =>
            {
                var manager = new DirectoryAdapterManager(provider.GetRequiredService<ILogger<DirectoryAdapterManager>>());
                new DirectoryAdapterPluginBootstrap(manager, provider.GetRequiredService<ILogger<DirectoryAdapterPluginBootstrap>>(), environment, settings)
                    .RegisterPlugins();
                return manager;
            });
            services.AddSingleton<ICacheOptionProvider, CacheOptionProvider>();
            services.AddSingleton<ICertificateService, CertificateService>();
            services.AddSingleton<ILanguageService, LanguageService>();
            services.AddSingleton<IUrlSplitterService, UrlSplitterService>();
            services.AddSingleton<IMailClientFactory, MailClientFactory>();
            services.AddSingleton<ICustomDistributedCache, CustomDistributedCache>();

            services.TryAddScoped<IGroupStore, GroupStore>();
            services.TryAddScoped<IUserGroupStore, UserGroupStore>();

            services.AddScoped<IApiResourceService, ApiResourceService>();
            services.AddScoped<IAuditService, AuditService>();
            services.AddScoped<IClientService, ClientService>();
            services.AddScoped<IDirectoryConnectionService, DirectoryConnectionService>();
            services.AddScoped<IDirectoryService, DirectoryService>();
            services.AddScoped<IDirectoryConnectionValidator, DirectoryConnectionValidator>();
            services.AddScoped<IEmailService, EmailService>();
            services.AddScoped<IExternalIdentityProviderService, ExternalIdentityProviderService>();
            services.AddScoped<IGroupService, GroupService>();
            services.AddScoped<IIdentityResourceService, IdentityResourceService>();
            services.AddScoped<IMessageTemplateService, MessageTemplateService>();
            services.AddScoped<IPartitionService, PartitionService>();
            services.AddScoped<IRobotPropertiesService, RobotPropertiesService>();
            services.AddScoped<ISettingService, SettingService>();
            services.AddScoped<ISettingValidator<Setting>, SettingValidator>();
            services.AddScoped<ISettingValidator<Setting[]>, SettingsValidator>();
            services.AddScoped<ITenantService, TenantService>();
            services.AddScoped<ITokenGeneratorService, TokenGeneratorService>();
            services.AddScoped<ITranslationService, TranslationService>();
            services.AddScoped<IUserPartitionService, UserPartitionService>();
            // Organization names come from the location service at the configured address.
            services.AddHttpClient<IUserOrgsMappingService, UserOrgsMappingService>(client =>
                client.BaseAddress = new Uri(settings.LocationServiceAddress));

            return services;
        }
    }
}
