/*
 * Declares an editor that takes a breakpoint in a given workflow and returns a Breakpoint after
 * editing.
 */
using System.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using Breakpoint = UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models.Breakpoint;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services
{
    public interface IBreakpointSettingsEditorBase
    {
        /// <summary>
        /// The Breakpoint alias above ties this signature to the Breakpoints.Models type rather
        /// than any other Breakpoint visible through the imported namespaces.
        /// </summary>
        Breakpoint Edit(string workflowId, Breakpoint breakpoint);
    }
}
