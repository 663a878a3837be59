/*
 * Declares window requests. Creating from an element extends BaseRemoteElementRequest, and
 * creating from the active window extends BaseRemoteRequest, so it needs no element. Destroy,
 * close, maximize, minimize, restore, hide, show, move and foreground all extend
 * BaseRemoteWindowRequest and differ only by RequestId. Move is the only one with extra fields.
 */
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests;

// Remote: WindowCreateFromElement
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowCreateFromElement)]
internal class RemoteWindowCreateFromElementRequest
    : BaseRemoteElementRequest
{
}

// Remote: WindowCreateFromActiveWindow
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowCreateFromActiveWindow)]
internal class RemoteWindowCreateFromActiveWindowRequest
    : BaseRemoteRequest
{
}

// Remote: WindowDestroy
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowDestroy)]
internal class RemoteWindowDestroyRequest
    : BaseRemoteWindowRequest
{
}

// Remote: Close
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowClose)]
internal class RemoteWindowCloseRequest
    : BaseRemoteWindowRequest
{
}

// Remote: Maximize
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowMaximize)]
internal class RemoteWindowMaximizeRequest
    : BaseRemoteWindowRequest
{
}

// Remote: Minimize
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowMinimize)]
internal class RemoteWindowMinimizeRequest
    : BaseRemoteWindowRequest
{
}

// Remote: Restore
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowRestore)]
internal class RemoteWindowRestoreRequest
    : BaseRemoteWindowRequest
{
}

// Remote: Hide
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowHide)]
internal class RemoteWindowHideRequest
    : BaseRemoteWindowRequest
{
}

// Remote: Show
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowShow)]
internal class RemoteWindowShowRequest
    : BaseRemoteWindowRequest
{
}

// Remote: Move
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowMove)]
internal class RemoteWindowMoveRequest
    : BaseRemoteWindowRequest
{
    /// <summary>
    /// The position is sent as two separate 64-bit coordinates instead of a point object.
    /// </summary>
    public long ServerPointX { get; set; }
    public long ServerPointY { get; set; }

    /// <summary>
    /// The size is sent the same way, as separate X and Y values, so a move sets both position and
    /// size in one request.
    /// </summary>
    public long ServerSizeX { get; set; }
    public long ServerSizeY { get; set; }
}

// Remote: BringToForeground
[CppConstructorValue("RequestId", RemoteDriverRequest.WindowBringToForeground)]
internal class RemoteWindowBringToForegroundRequest
    : BaseRemoteWindowRequest
{
}
