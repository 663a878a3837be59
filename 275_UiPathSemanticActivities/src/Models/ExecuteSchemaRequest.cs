/*
 * Bundles the inputs of a schema execution: the indicated target, the schema matching, the target
 * app and image area, browser type, debugger scope, callback and window handles.
 */
using System.Drawing;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models;

internal class ExecuteSchemaRequest
{
    public IndicateElementData IndicateTargetData { get; set; }
    public SchemaMatching SchemaMatching { get; set; }
    public IUiNodeX TargetApp { get; set; }
    public Rectangle ImageArea { get; set; }
    public NBrowserType BrowserType { get; set; }
    public IBrowserDebuggerScope DebuggerScope { get; set; }
    public IExecutionCallback Callback { get; set; }
    /// <summary>
    /// Any browser type other than None counts as a browser.
    /// </summary>
    public bool IsBrowser => BrowserType != NBrowserType.None;
    /// <summary>
    /// False when DebuggerScope is null or not attached.
    /// </summary>
    public bool IsDebuggerSupported => DebuggerScope?.IsAttached == true;
    /// <summary>
    /// Empty by default, never null unless set.
    /// </summary>
    public nint[] WindowHandles { get; set; } = Array.Empty<nint>();
}
