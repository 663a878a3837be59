using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;

namespace UiPath.Semantic.Activities.Execution.Strategies;

[ExecutionStrategy("DynamicsSelectItemStrategy.V1")]
internal class DynamicsSelectItemStrategy : GenericWebSelectItemStrategy
{
    private readonly IServerConfigurationService _serverConfigurationService;
    private DynamicsConfig _dynamicsConfig;

    public DynamicsSelectItemStrategy(
        IExecutionActionService executionActionService,
        IActivityActionService activityActionService,
        IDriverService driverService,
        IDriverAsyncService driverAsyncService,
        ISemaJsRunnerService jsRunner,
        IServerConfigurationService serverConfigurationService)
        : base(executionActionService, activityActionService, driverService, driverAsyncService, jsRunner)
    {
        _serverConfigurationService = serverConfigurationService;
    }

    public override async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
    {
        if (context.GetFrameworkType() != DOMFrameworkType.DynamicsFinance)
        {
            return false;
        }

        // The configuration is read on each run and cached on the instance before base runs,
        // because SelectOptionAsync uses it; a missing setting falls back to default values.
        _dynamicsConfig = await _serverConfigurationService.GetAsync<DynamicsConfig>(ServerConfigurationKey.DynamicsConfig, token) ?? new DynamicsConfig();

        return await base.ExecuteAsync(context, token);
    }

    public override async Task<bool> SelectOptionAsync(IUiNodeX dropdownOption, IExecutionContext context, CancellationToken token)
    {
        var result = await ExecutionActionService.ClickAsync(dropdownOption, context.InputMethod, token);
        if (!result)
        {
            return false;
        }

        var rootNode = DriverService.GetFrameParent(dropdownOption) ?? context.TargetApp;

        // Dynamics is bugged on List boxes with a lot of items. The dropdown option is rendered recycled and is no longer available once clicked.
        // We can only search for the dropdown option in the DIV dynamics uses as a container, otherwise floating exceptions will pop up.
        // Furthermore, no live nodes (whether the hierarchy is also recycled is unknown here) can be used, as they would also trigger exceptions.
        // Solution: search for the confirm button (FindFirstDescendant uses CacheRequest type 'None'), click it and after the recycled options
        // implode onto themselves (with the clicked option having its correct form), they can be cached.
        var dynamicsConfirmButton = DriverService.FindFirstDescendant(rootNode, _dynamicsConfig.DropdownConfirmButtonSelector);
        // Cancellation is checked between the two clicks, after the synchronous search.
        token.ThrowIfCancellationRequested();

        // When no confirm button is found, the first click's result stands.
        if (dynamicsConfirmButton is not null)
        {
            result = await ExecutionActionService.ClickAsync(dynamicsConfirmButton, context.InputMethod, token);
        }

        return result;
    }

    /// <summary>
    /// Makes the base strategy treat the list as virtualized, where options are created only while
    /// visible.
    /// </summary>
    public override bool UsesItemVirtualization { get; } = true;

    // Use click point only when available
    protected override bool UseClickPointOnlyWhenAvailable => true;
}
