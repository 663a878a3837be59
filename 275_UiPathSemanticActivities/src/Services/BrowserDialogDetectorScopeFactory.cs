/*
 * Builds one BrowserDialogDetectorScope per request, passing along the shared event monitor
 * factory, telemetry service and logger factory. Any monitoring starts inside CreateScope, because
 * the scope's constructor creates its monitors.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Services;

internal class BrowserDialogDetectorScopeFactory : IBrowserDialogDetectorScopeFactory
{
    private readonly IEventMonitorFactory _eventMonitorFactory;
    private readonly ITelemetryService _telemetryService;
    private readonly ITaggedLoggerFactory _loggerFactory;

    public BrowserDialogDetectorScopeFactory(IEventMonitorFactory eventMonitorFactory,
        ITelemetryService telemetryService, ITaggedLoggerFactory loggerFactory)
    {
        _eventMonitorFactory = eventMonitorFactory;
        _telemetryService = telemetryService;
        _loggerFactory = loggerFactory;
    }

    /// <summary>
    /// The caller owns the returned scope and must dispose it to stop the dialog notifications for
    /// that request.
    /// </summary>
    public BrowserDialogDetectorScope CreateScope(ExecuteSchemaRequest request)
    {
        return new BrowserDialogDetectorScope(request, _eventMonitorFactory, _telemetryService, _loggerFactory);
    }
}
