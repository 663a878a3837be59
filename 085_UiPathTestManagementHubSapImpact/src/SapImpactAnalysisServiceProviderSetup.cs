/*
 * Registers the SAP payload handler as an event handler, so SapChangeImpactPayload messages reach
 * it once AddImpactAnalysis runs.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Sap.ImpactAnalysis.Handlers;

namespace UiPath.TestManagementHub.Sap.ImpactAnalysis;

public static class SapImpactAnalysisServiceProviderSetup
{
    public static void AddImpactAnalysis(this IServiceCollection services)
    {
        services.AddEventHandler<SapChangeImpactPayloadHandler>();
    }
}
