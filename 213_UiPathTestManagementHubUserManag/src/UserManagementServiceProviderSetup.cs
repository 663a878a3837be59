using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Extensions;
using UiPath.TestManagementHub.UserManagement.Mapping;
using UiPath.TestManagementHub.UserManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.UserManagement.Services.Impl;

namespace UiPath.TestManagementHub.UserManagement;

/// <summary>
/// The user management module as the host joins it: its services, mapping profiles and DbContext.
/// </summary>
public static class UserManagementServiceProviderSetup
{
    /// <summary>
    /// The services are transient, as their base service keeps per-call data; the third-party
    /// applications come from the "ThirdPartyApplications" list of the settings.
    /// </summary>
    public static void AddUserManagement(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddTransient<IUserAuthService, UserAuthService>();
        services.AddTransient<IUserAuthQueryService>(s => s.GetRequiredService<IUserAuthService>());
        services.AddTransient<IUserService, UserService>();
        services.AddTransient<IUserSettingsService, UserSettingsService>();
        services.AddTransient<IUserSessionService, UserSessionService>();
        services.AddTransient<IThirdPartyAuthService, ThirdPartyAuthService>();
        services.Configure<List<ThirdPartyApplicationConfiguration>>(configuration.GetSection("ThirdPartyApplications"));
        services.AddEventHandler<UserEventHandler>();
        services.AddUserSessionsCleanup(configuration);
    }

    public static void AddMappingProfiles(IMapperConfigurationExpression mc)
    {
        mc.AddProfile<UserAuthProfile>();
        mc.AddProfile<UserSessionProfile>();
        mc.AddProfile<UserSettingsProfile>();
        mc.AddProfile<ThirdPartyAuthProfile>();
    }

    /// <summary>
    /// Transient, so every resolution builds a new context over the one options instance.
    /// </summary>
    public static void AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
    {
        services.AddTransient(s => new UserManagementDbContext(s.GetRequiredService<IContextPropertiesProvider>(), dbContextOptions));
    }
}
