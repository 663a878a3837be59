/*
 * Handles exceptions for the app by reporting each one to telemetry and, unless told not to,
 * showing its message to the user. The shown message has an operation or session identifier
 * appended, so the failure can be matched to a request.
 */
using System;

using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services;

internal class ExceptionService : IExceptionService
{
    private readonly ISemaHttpClientBuilder _httpClientBuilder;
    private readonly IWindowService _windowService;
    private readonly ITelemetryService _telemetryService;
    private readonly IOperationModeService _operationModeService;

    public ExceptionService(ISemaHttpClientBuilder httpClientBuilder, IWindowService windowService, ITelemetryService telemetryService, IOperationModeService operationModeService)
    {
        _httpClientBuilder = httpClientBuilder;
        _windowService = windowService;
        _telemetryService = telemetryService;
        _operationModeService = operationModeService;
    }

    public void ProcessException(Exception ex, bool showException = true)
    {
        // With the UI disabled, an exception meant to be shown is rethrown to the caller instead.
        // This happens before telemetry, so such an exception is neither reported nor displayed
        // here.
        if (_operationModeService.IsUIDisabled & showException)
        {
            throw ex;
        }

        _telemetryService.SendException(ex);

        // Exceptions not meant for display are only reported.
        if (!showException)
        {
            return;
        }

        var message = ex.Message;
        var operationId = _httpClientBuilder.GetOperationId();
        var prefix = UiPath.ClipboardAI.Properties.UiPath_ClipboardAI.Operation;
        // Falls back to the session ID, with the Session label, when no operation ID is available.
        if (operationId is null)
        {
            operationId = _httpClientBuilder.GetSessionId();
            prefix = UiPath.ClipboardAI.Properties.UiPath_ClipboardAI.Session;
        }

        message += $"{Environment.NewLine}{Environment.NewLine}{prefix.ToBold()}: {operationId}";

        // SemaException is shown as a warning; every other exception type uses the exception
        // dialog.
        if (ex is SemaException)
        {
            _windowService.ShowWarning(message);
        }
        else
        {
            _windowService.ShowException(message);
        }
    }
}
