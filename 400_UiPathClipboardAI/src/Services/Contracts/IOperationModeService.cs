/*
 * Exposes operation mode flags (integrated, UI disabled, standalone with organization and tenant),
 * the integration configuration, a bool-returning way to enable UI, and the standalone
 * organization and tenant as a named tuple.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IOperationModeService
    {
        bool IsIntegrated { get; }
        bool IsUIDisabled { get; }
        bool IsStandaloneWithOrgTenant { get; }
        UIAIntegrationConfig IntegrationConfig { get; }

        bool EnableUI();

        (string organization, string tenant) GetStandaloneOrgTenant();
    }
}
