/*
 * Declares the request shapes for browser operations sent to a remote driver. Each class carries a
 * CppConstructorValue attribute that ties it to one RemoteDriverRequest value under "RequestId",
 * and that value is what tells the operations apart. The two requests that start a browser or
 * create one from an element extend BaseRemoteElementRequest. Every other class here extends
 * BaseRemoteBrowserRequest. Most classes add no properties, so the request id and the base class
 * make up their whole payload.
 */
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;
using UiPath.Code.Shared.InteropDefines;

namespace UiPath.Code.Shared.RemoteRequests;

// Remote: StartRemoteBrowser
internal class RemoteStartRemoteBrowserData
{
    /// <summary>
    /// The string options default to empty rather than null, so a start request built without
    /// setting them still carries defined values.
    /// </summary>
    public string Selector { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string CmdLineArguments { get; set; } = string.Empty;

    /// <summary>
    /// BrowserName travels as a plain int in C#, and the TypeMapping gives it the C++ type
    /// UiBrowserName in generated code, so its values must fit that type.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "UiBrowserName")]
    public int BrowserName { get; set; }
    /// <summary>
    /// BrowserFlags is mapped the same way, to the C++ type UiBrowserFlags.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "UiBrowserFlags")]
    public int BrowserFlags { get; set; }

    /// <summary>
    /// Timeout is a 64-bit value, the same width as the Timeout on RemoteBrowserWaitPageRequest.
    /// </summary>
    public long Timeout { get; set; }
}

/// <summary>
/// Unlike the other requests, the start request nests its options in a separate data object instead
/// of declaring them as its own properties.
/// </summary>
[CppConstructorValue("RequestId", RemoteDriverRequest.StartRemoteBrowser)]
internal class RemoteStartRemoteBrowserRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// Data is created with the request, so code that fills in its fields never has to allocate it
    /// first.
    /// </summary>
    public RemoteStartRemoteBrowserData Data { get; set; } = new();
}

/// <summary>
/// Beyond its id, this request carries only what BaseRemoteElementRequest supplies.
/// </summary>
[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserCreateFromElement)]
internal class RemoteBrowserCreateFromElementRequest
    : BaseRemoteElementRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserGetElement)]
internal class RemoteBrowserGetElementRequest
    : BaseRemoteBrowserRequest
{
}

/// <summary>
/// Navigate and OpenTab have the same shape, a single Url, and only their RequestId differs.
/// </summary>
[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserNavigate)]
internal class RemoteBrowserNavigateRequest
    : BaseRemoteBrowserRequest
{
    /// <summary>
    /// Url is a CComBSTR initialized with new(), so it is present even when the caller leaves it
    /// unset.
    /// </summary>
    public CComBSTR Url { get; set; } = new();
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserOpenTab)]
internal class RemoteBrowserOpenTabRequest
    : BaseRemoteBrowserRequest
{
    public CComBSTR Url { get; set; } = new();
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserClose)]
internal class RemoteBrowserCloseRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserRefresh)]
internal class RemoteBrowserRefreshRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserStop)]
internal class RemoteBrowserStopRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserGoHome)]
internal class RemoteBrowserGoHomeRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserGoBack)]
internal class RemoteBrowserGoBackRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserGoForward)]
internal class RemoteBrowserGoForwardRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserActivate)]
internal class RemoteBrowserActivateRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserGetName)]
internal class RemoteBrowserGetNameRequest
    : BaseRemoteBrowserRequest
{
}

/// <summary>
/// Every other browser request in this file either has no payload or carries a single value such as
/// a URL, data string or timeout.
/// </summary>
[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserSetName)]
internal class RemoteBrowserSetNameRequest
    : BaseRemoteBrowserRequest
{
    /// <summary>
    /// This uses the same UiBrowserName mapping as BrowserName in RemoteStartRemoteBrowserData, so
    /// both properties share one C++ type.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "UiBrowserName")]
    public int BrowserName { get; set; }
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserWaitPage)]
internal class RemoteBrowserWaitPageRequest
    : BaseRemoteBrowserRequest
{
    /// <summary>
    /// Like the start options, this timeout is a long.
    /// </summary>
    public long Timeout { get; set; }
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserClone)]
internal class RemoteBrowserCloneRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserDestroy)]
internal class RemoteBrowserDestroyRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserGetBrowserData)]
internal class RemoteBrowserGetBrowserDataRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserSetBrowserData)]
internal class RemoteBrowserSetBrowserDataRequest
    : BaseRemoteBrowserRequest
{
    /// <summary>
    /// BrowserData is a CComBSTR and is sent as given, so whatever BrowserGetBrowserData returns
    /// can be passed back here unchanged.
    /// </summary>
    public CComBSTR BrowserData { get; set; } = new();
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserAttachDebugger)]
internal class RemoteBrowserAttachDebuggerRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserDetachDebugger)]
internal class RemoteBrowserDetachDebuggerRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserSupportsDebugger)]
internal class RemoteBrowserSupportsDebuggerRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserGetBrowserExePath)]
internal class RemoteBrowserGetBrowserExePathRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.BrowserGetViewportRegion)]
internal class RemoteBrowserGetViewportRegionRequest
    : BaseRemoteBrowserRequest
{
}

/// <summary>
/// The three web-request monitoring requests that follow carry no fields of their own and differ
/// only by RequestId.
/// </summary>
[CppConstructorValue("RequestId", RemoteDriverRequest.StartWebRequestMonitoring)]
internal class RemoteStartWebRequestMonitoringRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.StopWebRequestMonitoring)]
internal class RemoteStopWebRequestMonitoringRequest
    : BaseRemoteBrowserRequest
{
}

[CppConstructorValue("RequestId", RemoteDriverRequest.AnyWebRequestsInFlight)]
internal class RemoteAnyWebRequestsInFlightRequest
    : BaseRemoteBrowserRequest
{
}
