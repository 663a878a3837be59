/*
 * Declares miscellaneous remote requests: task-mining lookups by point or by focus, window state,
 * screenshots, logging control, list selection, attribute, column and action queries, extension
 * type, and browser-driver passthrough. The classes extend one of four bases: BaseRemoteRequest,
 * BaseRemoteElementRequest, BaseRemoteBrowserRequest or BaseRemoteGetSelectionRequest. Which base
 * a request uses decides what it targets, while CppConstructorValue sets its RequestId. Several
 * properties are typed object in C# and get their real C++ type only from a TypeMapping attribute.
 */
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;
using UiPath.Code.Shared.InteropDefines;

namespace UiPath.Code.Shared.RemoteRequests;

// Remote: GetTaskMiningInfoFromPoint
[CppConstructorValue("RequestId", RemoteDriverRequest.GetTaskMiningInfoFromPoint)]
internal class RemoteGetTaskMiningInfoFromPointRequest
    : BaseRemoteRequest
{
    /// <summary>
    /// ServerPoint and HWndForServer are both created with new(), so the point lookup always has
    /// both objects present.
    /// </summary>
    public CPoint ServerPoint { get; set; } = new();
    public HWND HWndForServer { get; set; } = new();
    /// <summary>
    /// Unlike the point lookup, the focus request below carries only these flags and no point or
    /// window.
    /// </summary>
    public TaskMiningFlags TaskMiningFlags { get; set; }
}

// Remote: GetTaskMiningInfoFromFocus
[CppConstructorValue("RequestId", RemoteDriverRequest.GetTaskMiningInfoFromFocus)]
internal class RemoteGetTaskMiningInfoFromFocusRequest
    : BaseRemoteRequest
{
    public TaskMiningFlags TaskMiningFlags { get; set; }
}

// Remote: GetWindowState
[CppConstructorValue("RequestId", RemoteDriverRequest.GetWindowState)]
internal class RemoteGetWindowStateRequest
    : BaseRemoteElementRequest
{
}

// Remote: TakeScreenShot
[CppConstructorValue("RequestId", RemoteDriverRequest.TakeScreenShot)]
internal class RemoteTakeScreenShotRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// The element screenshot takes only the format, while the full-page variant below also takes a
    /// wait timeout and targets a browser instead.
    /// </summary>
    public UiWebScreenShotFormat WebScreenShotFormat { get; set; } = new();
}

// Remote: BrowserTakeScreenShotFullPage
[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserTakeScreenShotFullPage)]
internal class RemoteBrowserTakeScreenShotFullPageRequest
    : BaseRemoteBrowserRequest
{
    public UiWebScreenShotFormat WebScreenShotFormat { get; set; } = new();
    /// <summary>
    /// This timeout is an int, while other timeouts in these requests are long.
    /// </summary>
    public int WaitForPageTimeout { get; set; }
}

// Remote: StartLogging
[CppConstructorValue("RequestId", RemoteDriverRequest.StartLogging)]
internal class RemoteStartLoggingRequest
    : BaseRemoteRequest
{
    /// <summary>
    /// The level is an int in C# that the generator maps to E_LOG_SEVERITY, so its values must fit
    /// that type.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "E_LOG_SEVERITY")]
    public int LoggingLevel { get; set; }
}

// Remote: CollectLogging
[CppConstructorValue("RequestId", RemoteDriverRequest.CollectLogging)]
internal class RemoteCollectLoggingRequest
    : BaseRemoteRequest
{
    /// <summary>
    /// Step is an unsigned 32-bit value that is passed through unchanged.
    /// </summary>
    public uint Step { get; set; }
}

// Remote: GetSelectedItem
[CppConstructorValue("RequestId", RemoteDriverRequest.GetSelectedItem)]
internal class RemoteGetSelectedItemRequest
    : BaseRemoteGetSelectionRequest
{
}

// Remote: GetSelectedItems
[CppConstructorValue("RequestId", RemoteDriverRequest.GetSelectedItems)]
internal class RemoteGetSelectedItemsRequest
    : BaseRemoteGetSelectionRequest
{
}

// Remote: SetSelectedItems
[CppConstructorValue("RequestId", RemoteDriverRequest.SetSelectedItems)]
internal class RemoteSetSelectedItemsRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// The C# type is only object, so the real structure is the C++ SelectItemsData named in the
    /// mapping. Any value placed here has to match it.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "SelectItemsData")]
    public object SelectItemsData { get; set; } = new();
}

// Remote: GetAllItems
[CppConstructorValue("RequestId", RemoteDriverRequest.GetAllItems)]
internal class RemoteGetAllItemsRequest
    : BaseRemoteGetSelectionRequest
{
}

// Remote: GetAllAttributeNames
[CppConstructorValue("RequestId", RemoteDriverRequest.GetAllAttributeNames)]
internal class RemoteGetAllAttributeNamesRequest
    : BaseRemoteElementRequest
{
}

// Remote: GetAllColumns
[CppConstructorValue("RequestId", RemoteDriverRequest.GetAllColumns)]
internal class RemoteGetAllColumnsRequest
    : BaseRemoteElementRequest
{
}

// Remote: GetSupportedActions
[CppConstructorValue("RequestId", RemoteDriverRequest.GetSupportedActions)]
internal class RemoteGetSupportedActionsRequest
    : BaseRemoteElementRequest
{
}

// Remote: GetRemoteExtensionType
[CppConstructorValue("RequestId", RemoteDriverRequest.GetRemoteExtensionType)]
internal class RemoteGetRemoteExtensionTypeRequest
    : BaseRemoteElementRequest
{
}

// Remote: ExecuteBrowserDriverRequest
[CppConstructorValue("RequestId", RemoteDriverRequest.ExecuteBrowserDriverRequest)]
internal class RemoteExecuteBrowserDriverRequestRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// BrowserDriverExecutorRequest is typed object in the same way and takes its C++ type from the
    /// mapping.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "BrowserDriverExecutorRequest")]
    public object BrowserDriverExecutorRequest { get; set; } = new();
}
