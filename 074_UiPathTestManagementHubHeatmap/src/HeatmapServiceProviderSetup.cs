/*
 * Wires the heatmap feature into dependency injection and AutoMapper. AddHeatmap registers the SAP
 * RFC client, connection, manager, heatmap service and UI facade as transient, so each resolution
 * builds a fresh instance. AddDbContext, AddHeatmapConfig and AddMappingProfiles are called
 * separately.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SapCo2.Core.Abstract;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Heatmap.Mapping;
using UiPath.TestManagementHub.Heatmap.Persistence;
using UiPath.TestManagementHub.Heatmap.SAP;
using UiPath.TestManagementHub.Heatmap.SAP.Extensions;
using UiPath.TestManagementHub.Heatmap.Services;
using UiPath.TestManagementHub.Heatmap.Services.Impl;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Abstracts;
using UiPath.TestManagementHub.Heatmap.SAP.Managers;
using TmRfcClient = UiPath.TestManagementHub.Heatmap.SAP.RfcClient;

namespace UiPath.TestManagementHub.Heatmap;

public static class HeatmapServiceProviderSetup
{
    public static void AddHeatmap(this IServiceCollection services)
    {
        // The TmRfcClient alias points at the heatmap SAP RfcClient, which is registered here as
        // the implementation of the SapCo2 client interface.
        services.AddTransient<SapCo2.Abstract.IRfcClient, TmRfcClient>();
        services.AddTransient<IRfcConnection, TmRfcConnection>();
        services.AddTransient<ISapRfcManager, SapRfcManager>();
        services.AddTransient<IHeatmapService, HeatmapService>();
        services.AddTransient<IHeatmapUiFacade, HeatmapUiFacade>();
    }

    public static void AddMappingProfiles(IMapperConfigurationExpression mc)
    {
        mc.AddProfile<HeatmapProfile>();
    }


    public static void AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
    {
        // This factory runs on every resolution. Each new HeatmapDbContext gets its
        // IContextPropertiesProvider from the resolving provider, but all of them share the one
        // options object captured here.
        services.AddTransient(s =>
        {
            var contextPropertiesProvider = s.GetRequiredService<IContextPropertiesProvider>();

            return new HeatmapDbContext(contextPropertiesProvider, dbContextOptions);
        });
    }

    public static void AddHeatmapConfig(this IServiceCollection services, IConfiguration configuration)
    {
        // Setup from configuration is left entirely to the SapCo2 heatmap extension, which
        // receives the configuration unchanged.
        services.AddSapCo2HeatmapCore(configuration);
    }
}
