using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Operations.Abstractions.DTOs;
using UiPath.TestManagementHub.Operations.Persistence;

namespace UiPath.TestManagementHub.Operations
{
    /// <summary>
    /// The operations module: the log of every message that the services exchange (the search
    /// index is rebuilt from it), its context and its mapping.
    /// </summary>
    public static class OperationsServiceProviderSetup
    {
        public static void AddOperations(IServiceCollection services)
        {
            services.AddSingleton<ISubscriberRegistrar, LoggedMessageHandler>();
        }

        public static void AddMappingProfiles(IMapperConfigurationExpression mc)
        {
            mc.CreateMap<LoggedMessageEntity, LoggedMessageDto>();
        }

        /// <summary>
        /// Transient, so each resolution gets a new context with the current context properties.
        /// </summary>
        public static void AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
        {
            services.AddTransient(s => new OperationsDbContext(s.GetRequiredService<IContextPropertiesProvider>(), dbContextOptions));
        }
    }
}
