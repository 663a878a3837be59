using System;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.Application.Services;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.WindowsTempLogin;
using UiPath.IdentityServer.Web.Services.Abstractions;
using UiPath.IdentityServer.Web.Services.IdentityServer;
using UiPath.IdentityServer.Web.Services.UserMapping;
using UiPath.IdentityServer.Web.Application.Services.UserMapping;
using UiPath.IdentityServer.Web.Services.WindowsTempLogin;

namespace UiPath.IdentityServer.Web.Services.Extensions
{
    /// <summary>
    /// Registers the web services of the identity server: the user service, the external-user
    /// mappers, the token request interceptors and the page helpers.
    /// </summary>
    public static class WebServiceCollectionExtensions
    {
        public static IServiceCollection ReplaceRegistration<TService, TImplementation>(this IServiceCollection services, ServiceLifetime lifetime)
        {
            return services.Replace(new ServiceDescriptor(typeof(TService), typeof(TImplementation), lifetime));
        }

        public static IServiceCollection AddWebApplicationServicesInternal(this IServiceCollection services, IHostEnvironment environment)
        {
            services.AddScoped<UiPath.IdentityServer.Application.Services.Interfaces.IUserService, UserService>();
            services.AddScoped<IUserMappingFactory, UserMappingFactory>();
            services.AddScoped<IExternalUserMappingServiceByEmail, ExternalUserMappingByEmail>();
            services.AddScoped<IExternalUserMappingServiceByUsername, ExternalUserMappingByUsername>();
            services.AddSingleton<IExternalIdentityProviderLoadExceptionStore, ExternalIdentityProviderLoadExceptionStore>();
            services.AddTransient<ITokenRequestInterceptor, ClientCredentialsFlowTokenRequestInterceptor>();
            services.AddTransient<ITokenRequestInterceptor, ImplicitFlowAddAllScopesTokenRequestInterceptor>();
            services.AddHttpClient<IOrchestratorAutoProvisionService, OrchestratorAutoProvisionService>();
            services.AddScoped<IUrlHelperService, UrlHelperService>();
            services.AddScoped<IModelBuilderService, ModelBuilderService>();
            services.AddSingleton<IEmailTemplateProvider, EmailTemplateProvider>();
            return services;
        }

        /// <summary>
        /// The temporary Windows sign-in has its own cookie scheme and profile service; outside the
        /// cloud its sessions last as long as the identity cookie.
        /// </summary>
        public static IServiceCollection AddTemporaryWindowsLogin(this IServiceCollection services, AppSettings settings)
        {
            services.AddScoped<IWindowsTempLoginProfileService, WindowsTempLoginProfileService>();
            services.AddAuthentication().AddCookie(TempWindowsConstants.WindowsAuthTempCookieScheme, options =>
            {
                options.Cookie.Name = TempWindowsConstants.WindowsAuthTempCookieScheme;
                options.ExpireTimeSpan = TimeSpan.FromMinutes(settings.CookieExpireMinutes);
            });
            return services;
        }
    }
}
