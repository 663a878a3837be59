/*
 * Registers the RBAC AutoMapper profile, a database context factory and the RBAC services in a
 * dependency-injection container. Initialize runs all three steps together for a host that wants
 * them all.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Rbac.Persistence;
using UiPath.Platform.Rbac.Services;
using UiPath.Platform.Rbac.Services.Impl;
using UiPath.Platform.Rbac.Services.Mapping;

namespace UiPath.Platform.Rbac;

// ReSharper disable once InconsistentNaming
public static class RbacServiceSetup
{
    public static void Initialize(IServiceCollection services, IMapperConfigurationExpression mce, DbContextOptions dbContextOptions)
    {
        AddMappingProfiles(mce);
        AddDbContext(services, dbContextOptions);
        
        AddRbacServices(services);
    }

    public static void AddRbacServices(IServiceCollection services)
    {
        // Every service here is registered as transient, so each resolution gets a new instance.
        services.AddTransient<IHttpClientWrapper, HttpClientWrapper>();
        services.AddTransient<IRbacIdentityService, RbacIdentityService>();
        
        services.AddTransient<IRolesService, RolesService>();
        
        services.AddTransient<IRbacService, RbacService>();

        services.AddTransient<HasRoleValidator>();
        services.AddTransient<HasAnyPermissionsValidator>();
        // The resolver is a delegate. Passing true yields HasAnyPermissionsValidator and passing
        // false yields HasRoleValidator, and both are taken from the container at call time.
        services.AddTransient<AccessValidatorResolver>(s => validateWithPermission => validateWithPermission
            ? s.GetRequiredService<HasAnyPermissionsValidator>()
            : s.GetRequiredService<HasRoleValidator>());
    }
    
    public static void AddMappingProfiles(IMapperConfigurationExpression mc)
    {
        mc.AddProfile<RbacMappingProfile>();
    }

    public static IServiceCollection AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
    {
        // Each resolution builds a new context from the current IRbacContext and the options
        // passed in. IRbacContext is not registered here, so the host must supply it.
        services.AddTransient(s => new RbacDbContext(s.GetRequiredService<IRbacContext>(), dbContextOptions));
        return services;
    }
}
