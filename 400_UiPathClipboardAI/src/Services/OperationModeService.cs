/*
 * Holds the application's operation mode as read from the command line in Initialize: whether it
 * runs integrated, whether the UI starts disabled, and the integration config. Initialize must run
 * before EnableUI, because EnableUI uses the app captured there. Standalone org and tenant values
 * are read from the registry on every query.
 */
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class OperationModeService : IOperationModeService, IServiceInitializer
{
    private readonly IWindowsRegistryService _windowsRegistryService;
    private ISingleInstanceApp _app;

    public OperationModeService(IWindowsRegistryService windowsRegistryService)
    {
        _windowsRegistryService = windowsRegistryService;
    }

    public bool IsIntegrated { get; private set; }
    public bool IsUIDisabled { get; private set; }
    /// <summary>
    /// Evaluated on each access; true only when not integrated and both registry values for org and
    /// tenant are non-blank.
    /// </summary>
    public bool IsStandaloneWithOrgTenant => !IsIntegrated && HasOrgTenantByRegistry();
    public UIAIntegrationConfig IntegrationConfig { get; private set; }
    /// <summary>
    /// Returns false when the UI is already enabled. Otherwise it asks the app and keeps
    /// IsUIDisabled set when enabling fails.
    /// </summary>
    public bool EnableUI()
    {
        if (!IsUIDisabled)
        {
            return false;
        }

        var enabled = _app.EnableUI();
        IsUIDisabled = !enabled;
        return enabled;
    }

    public (string, string) GetStandaloneOrgTenant() => _windowsRegistryService.GetClipboardAIOrgTenant();

    public void Initialize(ServiceInitializerContext context)
    {
        _app = context.App;
        var commandLineData = context.CommandLine.Data;
        IsIntegrated = commandLineData.OperationMode == OperationMode.Integrated;
        IsUIDisabled = commandLineData.DisableUI;
        IntegrationConfig = commandLineData.IntegrationConfig;
    }

    private bool HasOrgTenantByRegistry()
    {
        var (org, tenant) = _windowsRegistryService.GetClipboardAIOrgTenant();
        return (!string.IsNullOrWhiteSpace(org) && !string.IsNullOrWhiteSpace(tenant));
    }
}
