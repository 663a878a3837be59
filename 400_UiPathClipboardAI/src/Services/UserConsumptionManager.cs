/*
 * Gates and meters AI operations in two modes, chosen by the operation mode service on each call.
 * Integrated mode goes through the operation consumption service with a server-issued operation
 * ID. Standalone mode checks the user's e-mail verification and remaining trial units. Callers
 * start an operation, then check it, then consume it. In integrated mode the check and consume
 * steps reuse the ID stored by the last successful start, so a start must come first. A present
 * paste context skips consumption, and failures reach the user through error or trial-expiration
 * windows.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Extensions;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Properties;

namespace UiPath.ClipboardAI.Services;

class UserConsumptionManager : IUserConsumptionManager
{
    private readonly IUserConsumptionService _userConsumptionService;
    private readonly IUserIdentityProvider _userIdentityProvider;
    private readonly IWindowManager _windowManager;
    private readonly IWindowService _windowService;
    private readonly IOperationModeService _operationModeService;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IUIAIntegrationContextService _uiaIntegrationContextService;
    private readonly IOperationConsumptionService _operationConsumptionService;
    private readonly ITelemetryService _telemetryService;

    private readonly ITaggedLogger _logger;

    /// <summary>
    /// ID of the operation started by the last successful StartOperationAsync, and null after a
    /// failed or cancelled start. In integrated mode it is passed to the check and consume calls,
    /// and it becomes the previous ID for the next start.
    /// </summary>
    private string _currentConsumptionOperationId;

    public UserConsumptionManager(
        IUserConsumptionService userConsumptionService,
        IUserIdentityProvider userIdentityProvider,
        IWindowManager windowManager,
        IUserSettingsProvider userSettingsProvider,
        IOperationConsumptionService operationConsumptionService,
        ITelemetryService telemetryService,
        IUIAIntegrationContextService uiaIntegrationContextService,
        IWindowService windowService,
        IOperationModeService operationModeService,
        ITaggedLoggerFactory loggerFactory)
    {
        this._userConsumptionService = userConsumptionService;
        this._userIdentityProvider = userIdentityProvider;
        this._windowManager = windowManager;
        this._userSettingsProvider = userSettingsProvider;
        this._operationConsumptionService = operationConsumptionService;
        this._telemetryService = telemetryService;
        this._uiaIntegrationContextService = uiaIntegrationContextService;
        this._windowService = windowService;
        this._operationModeService = operationModeService;
        this._logger = loggerFactory.Create<UserConsumptionManager>();
    }

    public string GetCurrentOperation() => this._currentConsumptionOperationId;

    public async Task<bool> StartOperationAsync(CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            // The previous ID is kept to pass to the integrated start. The field is cleared first
            // so that a failed or cancelled start leaves no old ID for CanConsumeAsync or
            // ConsumeAsync to pick up.
            var lastOperationId = this._currentConsumptionOperationId;
            this._currentConsumptionOperationId = null;
            var consumptionOperationId = this._operationModeService.IsIntegrated
                ? await this.StartIntegratedOperationAsync(lastOperationId, token)
                : await this.StartStandaloneOperationAsync(token);
            // A cancelled start returns false and leaves the stored ID null, even if an ID came
            // back.
            if (token.IsCancellationRequested)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(consumptionOperationId))
            {
                perfLogger.Error?.Write("Operation ID is null. Unable to start consumption operation.");
                return false;
            }

            // Only a non-blank ID is stored and handed to telemetry as the operation being
            // tracked.
            this._currentConsumptionOperationId = consumptionOperationId;
            this._telemetryService.StartOperation(consumptionOperationId);
            return true;
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }


    public Task<bool> CanConsumeAsync(CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            // The mode is read again here rather than remembered from the start, and the
            // integrated branch uses whatever ID the last start stored.
            return this._operationModeService.IsIntegrated
              ? this.CanIntegratedConsumeAsync(this._currentConsumptionOperationId, token)
              : this.CanStandaloneConsumeAsync(token);
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    public Task<bool> ConsumeAsync(CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            return this._operationModeService.IsIntegrated
              ? this.ConsumeIntegratedOperationAsync(this._currentConsumptionOperationId, token)
              : this.ConsumeStandaloneOperationAsync(token);
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    public Task<UserConsumptionDisplayStatistics> GetDisplayStatsAsync(CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            // Display statistics come only from the standalone consumption service; in integrated
            // mode an error is logged and null is returned.
            if (this._operationModeService.IsIntegrated)
            {
                this._logger.Error?.Write("Consumption stats requested for integrated mode.");
                return null;
            }

            return this._userConsumptionService.GetDisplayStatsAsync(token);
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    private async Task<string> StartIntegratedOperationAsync(string lastOperationId, CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            // When a paste context is present, no server operation is started and a new local GUID
            // is returned as the ID, so StartOperationAsync still succeeds.
            if (this._uiaIntegrationContextService.GetPasteContext() != null)
            {
                perfLogger.Debug?.Write("Paste context found. No consumption needed.");
                return Guid.NewGuid().ToString();
            }

            // The previous operation ID is sent along with the request for the new one.
            var result = await this._operationConsumptionService.StartOperationAsync(SemanticFeature.IntegratedAgent, lastOperationId, token);
            if (token.IsCancellationRequested)
            {
                return null;
            }

            // A failed result or a blank ID opens an error window with the result's description.
            // If that description is null, the generic unexpected-consume message is used.
            if (!result.IsSuccessful || string.IsNullOrWhiteSpace(result.OperationId))
            {
                perfLogger.Error?.Write("Unable to start integrated consumption operation.");
                this._windowService.ShowError(result.Result.GetDescription() ?? UiPath_UIAutomationNext.UnexpectedConsumeError);
                return null;
            }

            perfLogger.Debug?.Write($"Started integrated consumption operation: {result.OperationId}.");
            return result.OperationId;
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    private async Task<string> StartStandaloneOperationAsync(CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            // Standalone mode has no server operation: if the user may consume, a new local GUID
            // becomes the operation ID. The check can also open the trial window as a side effect.
            var canConsume = await this.CanStandaloneConsumeAsync(token);
            if (token.IsCancellationRequested)
            {
                return null;
            }

            if (canConsume)
            {
                return Guid.NewGuid().ToString();
            }

            perfLogger.Error?.Write("Consumption is not allowed.");
            return null;
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    private async Task<bool> CanStandaloneConsumeAsync(CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            var userInfo = await this._userIdentityProvider.GetUserInfoAsync(token);
            // IsEmailVerified is compared with false, so a null value counts as verified, and such
            // users skip every trial check below.
            if (userInfo != null && userInfo.IsEmailVerified != false)
            {
                perfLogger.Debug?.Write($"User has e-mail verified. Consumption is unlimited.");
                return true;
            }

            var stats = await this._userConsumptionService.GetStatsAsync(token);
            // Missing stats allow consumption rather than blocking the user.
            if (stats == null)
            {
                perfLogger.Debug?.Write("No stats found.");
                return true;
            }

            // shouldReject only decides whether the trial window is shown; the return value
            // depends solely on HasUnitsLeft further down.
            var shouldReject = !stats.HasUnitsLeft;
            if (!shouldReject)
            {
                var usage = stats.TrialUsage;
                var notifications = this._userSettingsProvider.UserSettings.TrialNotifications;
                // A one-time reminder fires when TrialUsage equals a value in s_trialNotifications
                // that is not yet recorded. Example: at usage 80 with recorded notifications [10],
                // the list becomes [10, 80], is saved, and the window opens. A later call at usage
                // 80 finds 80 recorded and opens nothing.
                if (s_trialNotifications.Contains(usage) && (notifications is null || !notifications.Contains(usage)))
                {
                    var updated = new System.Collections.Generic.List<long>();
                    if (notifications != null)
                    {
                        updated.AddRange(notifications);
                    }
                    updated.Add(usage);
                    // The usage value is persisted through the settings provider before the window
                    // opens, so each threshold is recorded once.
                    await this._userSettingsProvider.UpdateAsync(s => { s.TrialNotifications = updated.ToArray(); });
                    shouldReject = true;
                }
            }

            if (shouldReject)
            {
                perfLogger.Debug?.Write($"Show trial expiration window.");
                this._windowManager.ShowTrialExpirationWindow(stats, userInfo);
            }

            // Even after the reminder window, consumption is still allowed while units remain.
            if (stats.HasUnitsLeft)
            {
                perfLogger.Debug?.Write("User has units left.");
                return true;
            }

            perfLogger.Debug?.Write("User has NO units left.");
            return false;
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    private async Task<bool> CanIntegratedConsumeAsync(string operationId, CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            // With a paste context present, the check passes without asking the consumption
            // service.
            if (this._uiaIntegrationContextService.GetPasteContext() != null)
            {
                perfLogger.Debug?.Write("Paste context found. No consumption needed.");
                return true;
            }

            // A blank ID means StartOperationAsync has not succeeded before this call, so the
            // check fails with the generic error.
            if (string.IsNullOrWhiteSpace(operationId))
            {
                perfLogger.Error?.Write("Unable to start integrated consumption operation. Operation ID is null.");
                this._windowService.ShowError(UiPath_UIAutomationNext.UnexpectedConsumeError);
                return false;
            }

            var result = await this._operationConsumptionService.CanConsumeOperationAsync(SemanticFeature.IntegratedAgent, operationId, token);
            if (token.IsCancellationRequested)
            {
                return false;
            }

            // Any result other than Success is shown to the user as its description, or the
            // generic message, and consumption is refused.
            if (result != ConsumptionResult.Success)
            {
                perfLogger.Error?.Write("Unable to start integrated consumption operation.");
                this._windowService.ShowError(result.GetDescription() ?? UiPath_UIAutomationNext.UnexpectedConsumeError);
                return false;
            }
            return true;
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    private async Task<bool> ConsumeStandaloneOperationAsync(CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            // The service's result is returned as is; cancellation is not checked on this path.
            var result = await this._userConsumptionService.ConsumeAsync(token);

            perfLogger.Debug?.Write($"End consumption. Result: {result}.");
            return result;
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    private async Task<bool> ConsumeIntegratedOperationAsync(string operationId, CancellationToken token)
    {
        var perfLogger = this._logger.GetPerformanceLogger();
        perfLogger.StepStart();
        try
        {
            // With a paste context present, the operation is reported as consumed without calling
            // the service.
            if (this._uiaIntegrationContextService.GetPasteContext() != null)
            {
                perfLogger.Debug?.Write("Paste context found. No consumption needed.");
                return true;
            }

            var result = await this._operationConsumptionService.ConsumeOperationAsync(SemanticFeature.IntegratedAgent, operationId, token);
            if (token.IsCancellationRequested)
            {
                return false;
            }

            perfLogger.Debug?.Write($"End consumption. Result: {result}.");
            // Only Success counts as consumed; a cancelled call has already returned false above.
            return result == ConsumptionResult.Success;
        }
        finally
        {
            perfLogger.StepEnd();
        }
    }

    /// <summary>
    /// TrialUsage values at which the one-time trial window is shown while units remain. Each is
    /// recorded in the settings' TrialNotifications once shown.
    /// </summary>
    private static readonly long[] s_trialNotifications = new[] { 10L, 80L };
}
