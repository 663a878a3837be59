/*
 * Handles the toggle-breakpoint editor command for the line holding the caret. Execute queues the
 * work on the dispatcher and raises Executing. It then removes the breakpoints on the current view
 * line through the breakpoint debugging service and, depending on that result, sets one at the
 * start of the line's code. Any exception is reported through Faulted with its message, stack
 * trace and details instead of propagating.
 */
using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands
{
    internal class ToggleBreakpointCommandAction : EditActionBase, IOmnisharpCommand
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IBreakpointDebuggingService _breakpointDebuggingService;
        private readonly IResourceIconsService _resourceIconsService;

        public ToggleBreakpointCommandAction(
            IDispatcherService dispatcherService,
            IBreakpointDebuggingService breakpointDebuggingService,
            IResourceIconsService resourceIconsService)
            : base("ToggleBreakpointCommandAction")
        {
            _dispatcherService = dispatcherService;
            _breakpointDebuggingService = breakpointDebuggingService;
            _resourceIconsService = resourceIconsService;
        }

        public EventHandler Executing { get; set; }

        public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }

        public override void Execute(IEditorView view)
        {
            _dispatcherService.InvokeAsync(async () =>
            {
                try
                {
                    Executing.SafeInvoke(this);
                    var document = view.SyntaxEditor.Document;
                    // Whatever its name, this holds the current view line, which supplies both the
                    // line to clear and the offset for the new breakpoint.
                    var snapshot = view.CurrentViewLine;
                    // The current view line is cleared first. ToggleBreakpoint is called only when
                    // RemoveBreakpoints returns true.
                    // The plug-in's breakpoint service works synchronously and makes the enabled
                    // breakpoint's indicator tag itself.
                    var removed = _breakpointDebuggingService.RemoveBreakpoints(document, snapshot);
                    if (removed)
                    {
                        // The position pairs the editor's current snapshot with the line's first
                        // non-whitespace offset, so the breakpoint sits where the code starts
                        // rather than at the caret column or in the leading indentation.
                        _breakpointDebuggingService.ToggleBreakpoint(
                            document, 
                            new(view.CurrentSnapshot, snapshot.FirstNonWhitespaceOffset),
                            true);
                    }
                }
                catch (Exception exception)
                {
                    Faulted?.SafeInvoke(this, new AnalyticsErrorEventArgs(exception.Message, exception.StackTrace, exception.GetErrorDetails()));
                }
            });
        }
    }
}
