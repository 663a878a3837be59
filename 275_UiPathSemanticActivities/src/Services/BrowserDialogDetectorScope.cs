/*
 * While alive, watches a browser target for tab dialogs and reports them through the request
 * callback. An opening dialog marks execution as blocked with BrowserDialog, and a closing dialog
 * clears it with BlockReason.None. Monitors are created in the constructor, and only for
 * non-native browsers, so native-browser requests get a scope with no monitors. Dispose disposes
 * every monitor that was created, which ends the notifications.
 */
using System;
using System.Collections.Generic;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Triggers;

namespace UiPath.Semantic.Activities.Services
{
    internal class BrowserDialogDetectorScope : IDisposable
    {
        private readonly IEventMonitorFactory _eventMonitorFactory;
        private readonly ITelemetryService    _telemetryService;
        private readonly ITaggedLogger        _logger;


        public BrowserDialogDetectorScope(ExecuteSchemaRequest          request,
                                          IEventMonitorFactory          eventMonitorFactory,
                                          ITelemetryService             telemetryService,
                                          ITaggedLoggerFactory          factory)
        {
            _eventMonitorFactory = eventMonitorFactory;
            _telemetryService    = telemetryService;
            // The logger is tagged with this class name.
            factory.TryCreate(nameof(BrowserDialogDetectorScope), out _logger);
            
            // Monitoring starts inside the constructor, so notifications can arrive as soon as the
            // scope exists.
            if (request.BrowserType != NBrowserType.NativeBrowser)
            {
                CreateTabDialogMonitors(request);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the list already exists when the
        /// constructor adds monitors to it.
        /// </summary>
        private readonly List<IEventMonitor> _monitors = new List<IEventMonitor>();
        
        public void Dispose()
        {
            _monitors.ForEach(m => m.Dispose());
        }

        private void CreateTabDialogMonitors(ExecuteSchemaRequest request)
        {
            try
            {
                // The opening monitor is created first. If it throws, no closing monitor is made.
                // If the closing monitor throws, the opening one is already in the list and is
                // disposed with the scope. Either failure goes to telemetry and is not rethrown.
                CreateTabDialogOpeningMonitor(request);
                CreateTabDialogClosedMonitor(request);
            }
            catch (Exception e)
            {
                _telemetryService.SendException(e);
            }
        }
        
        private void CreateTabDialogOpeningMonitor(ExecuteSchemaRequest request)
        {
            
            var data = new ElementTriggerNativeEventData
            {
                Node = request.TargetApp,
                EventType = NNativeEventType.TabDialogOpening
            };
            var monitor = _eventMonitorFactory.Create(data);
            // The handler's only effect apart from logging is the callback. No blocked state is
            // kept here, so repeated opening events each report BrowserDialog again.
            monitor.OnNativeEvent += (_, ev) =>
            {
                _logger.Info.Write("Received TabDialogOpening event!");
                var arguments = ev.GetTriggerArguments<TabDialogOpeningArgs>();

                request.Callback.NotifyExecutionBlocked(BlockReason.BrowserDialog);
            };
            
            _monitors.Add(monitor);
        }
        
        private void CreateTabDialogClosedMonitor(ExecuteSchemaRequest request)
        {
            
            var data = new ElementTriggerNativeEventData
            {
                Node = request.TargetApp,
                EventType = NNativeEventType.TabDialogClosed
            };
            var monitor = _eventMonitorFactory.Create(data);
            monitor.OnNativeEvent += (_, ev) =>
            {
                _logger.Info.Write("Received TabDialogClosed event!");
                var arguments = ev.GetTriggerArguments<TabDialogClosedArgs>();
                
                // Reporting None tells the callback the block is lifted.
                request.Callback.NotifyExecutionBlocked(BlockReason.None);
            };
            
            _monitors.Add(monitor);
        }
    }
}
