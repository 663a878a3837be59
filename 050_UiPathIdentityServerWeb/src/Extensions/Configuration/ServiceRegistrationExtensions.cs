/*
 * Registers web-layer services with their lifetimes. Both authorization handlers are added under
 * IAuthorizationHandler, and the authorization service runs all registered handlers for each
 * requirement. PartitionAuthorizationHandler is a single shared instance, while
 * GroupMembershipHandler is created per request scope. The encryption setting task is added as a
 * transient IStartupTask.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Authentication;
using UiPath.IdentityServer.Web.Application.Authorization;
using UiPath.IdentityServer.Web.Temp;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public static class ServiceRegistrationExtensions
    {
        internal static IServiceCollection AddWebApplicationServices(this IServiceCollection services)
        {
            services.AddScoped<ISeedDataService, SeedDataService>();
            services.AddScoped<IUserClaimsPrincipalFactory<ApplicationUser>, UiPathClaimsPrincipalFactory>();
            services.AddScoped<TenantCookieAuthenticationEvents>();
            services.AddSingleton<IAuthorizationHandler, PartitionAuthorizationHandler>();
            services.AddScoped<IAuthorizationHandler, GroupMembershipHandler>();
            services.AddTransient<IStartupTask, DefaultEncryptionSettingInitializationTask>();
            return services;
        }
    }
}
