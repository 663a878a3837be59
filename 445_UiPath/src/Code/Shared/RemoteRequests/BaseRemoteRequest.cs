/*
 * Declares the request and response shapes for a remote driver, which RemoteRequests.h is
 * generated from. Every request derives from BaseRemoteRequest, which carries the caller's process
 * id and a RemoteDriverRequest code. Intermediate bases add an element, browser or window id, a
 * timeout, or a screen point. Each concrete request pairs RequestId with one RemoteDriverRequest
 * member through CppConstructorValue, and no C# class here assigns it. Object-typed members use
 * TypeMapping to take C++ types with no C# counterpart. Reference-typed members start as new
 * instances or empty strings, so a freshly built request has no null members.
 */
using System.Collections.Generic;
using UiPath.Code.Shared.InteropDefines;
using UiPath.Code.Shared.RemoteReturnCodes;
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RemoteRequests
{
    /// <summary>
    /// Shared payload of RemoteScrollWin32MsgRequest and RemoteScrollApiRequest, so a change here
    /// changes both messages.
    /// </summary>
    class RemoteScrollData
    {
        public ScrollType ScrollType { get; set; }
        public Direction Direction { get; set; }
        public long Percentage { get; set; }
    }

    /// <summary>
    /// Root of every request here; concrete requests add their operation's parameters on top of
    /// these two members.
    /// </summary>
    class BaseRemoteRequest
    {
        /// <summary>
        /// Generated as a C++ DWORD while C# holds a signed int, so the C# side only spans int's
        /// range.
        /// </summary>
        [TypeMapping(GenLanguage.Cpp, "DWORD")]
        public int ClientPid { get; set; }

        /// <summary>
        /// Each concrete class fixes this through its CppConstructorValue attribute rather than
        /// through C# code.
        /// </summary>
        public RemoteDriverRequest RequestId { get; set; }
    }

    /// <summary>
    /// DestroyElementsResponse is the only response declared here, and it adds nothing beyond
    /// ErrorCode.
    /// </summary>
    class BaseRemoteResponse
    {
        public RemoteReturnCode ErrorCode { get; set; }
    }

    /// <summary>
    /// Base for requests that target one element by its uint ElementId; most concrete requests here
    /// derive from it.
    /// </summary>
    class BaseRemoteElementRequest : BaseRemoteRequest
    {
        public uint ElementId { get; set; }
    }

    class BaseRemoteBrowserRequest : BaseRemoteRequest
    {
        public uint BrowserId { get; set; }
    }

    class BaseRemoteWindowRequest : BaseRemoteRequest
    {
        public uint WindowId { get; set; }
    }

    /// <summary>
    /// Base of the two point lookups, RemoteFromPointRequest and RemoteFromPointAsTopLevelRequest,
    /// which differ only in the window handle each adds.
    /// </summary>
    class BaseRemoteFromPointRequest : BaseRemoteRequest
    {
        public ElementPurpose ElementPurpose { get; set; }

        public CPoint ServerPt { get; set; } = new CPoint();
    }

    /// <summary>
    /// Timeout is a long here; RemoteWaitForReadyRequest does not use this base and declares its
    /// own int Timeout.
    /// </summary>
    class BaseRemoteElementWithTimeoutRequest : BaseRemoteElementRequest
    {
        public long Timeout { get; set; }
    }

    class BaseRemoteGetSelectionRequest : BaseRemoteElementRequest
    {
        public bool UseNativeSelectionOnly { get; set; }
    }


    /// <summary>
    /// Derives straight from BaseRemoteRequest, so it has no single ElementId; the targets travel
    /// in ElementIds, whose RemoteElementId maps to C++ UINT.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.DestroyElements)]
    class DestroyElementsRequest : BaseRemoteRequest
    {
        public List<RemoteElementId> ElementIds { get; set; } = new List<RemoteElementId>();
    }

    class DestroyElementsResponse : BaseRemoteResponse
    {
    }

    /// <summary>
    /// Adds a window handle and a SelectorStrategy to the inherited point; the HWND starts as a new
    /// instance.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetElementFromPoint)]
    class RemoteFromPointRequest : BaseRemoteFromPointRequest
    {
        public HWND HWndForMonitorCoordinates { get; set; } = new HWND();
        public SelectorStrategy SelectorStrategy { get; set; }
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetElementFromPointAsTopLevel)]
    class RemoteFromPointAsTopLevelRequest : BaseRemoteFromPointRequest
    {
        public HWND HWndForServer { get; set; } = new HWND();
    }

    /// <summary>
    /// Looks an element up from a window handle, whereas the next request uses a numeric window id
    /// instead.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetElementFromWnd)]
    class RemoteFromWndRequest : BaseRemoteRequest
    {
        public HWND HServerWnd { get; set; } = new HWND();
    }

    /// <summary>
    /// Declares its own uint WindowId and derives from BaseRemoteRequest rather than
    /// BaseRemoteWindowRequest.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetElementFromRemoteWndId)]
    class RemoteFromWndIdRequest : BaseRemoteRequest
    {
        public uint WindowId { get; set; }
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetElementBounds)]
    class RemoteGetRectangleRequest : BaseRemoteElementRequest
    {
        public bool ScrollIntoView { get; set; }
        public bool UseMonitorCoordinates { get; set; }
    }

    /// <summary>
    /// Of the three parent lookups only this one carries a SelectorStrategy; the frame-parent and
    /// top-parent requests send just the element id.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetParent)]
    class RemoteGetParentRequest : BaseRemoteElementRequest
    {
        public SelectorStrategy SelectorStrategy { get; set; }
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetFrameParent)]
    class RemoteGetFrameParentRequest : BaseRemoteElementRequest
    {
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetTopParent)]
    class RemoteGetTopParentRequest : BaseRemoteElementRequest
    {
    }

    /// <summary>
    /// Both members are plain object in C#, and TypeMapping gives them their C++ types: a
    /// shared_ptr to Selector and a SearchOptions value.
    /// </summary>
    class RemoteSearchData
    {
        [TypeMapping(GenLanguage.Cpp, "std::shared_ptr<UiPath::Selector>")]
        public object SelectorPtr { get; set; } = new object();

        [TypeMapping(GenLanguage.Cpp, "UiPath::Search::SearchOptions")]
        public object SearchOptions { get; set; } = new object();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.SearchRemote)]
    class RemoteSearchRequest : BaseRemoteElementRequest
    {
        public RemoteSearchData RemoteSearchData { get; set; } = new RemoteSearchData();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.FindSelectors)]
    class RemoteFindSelectorsRequest : BaseRemoteElementRequest
    {
        /// <summary>
        /// Unlike the other members this property is private, so C# code outside the class cannot
        /// reach it; in C++ it becomes a vector of PartialSearchRequest.
        /// </summary>
        [TypeMapping(GenLanguage.Cpp, "std::vector<UiPath::Search::PartialSearchRequest>")]
        private List<object> PartialRequests { get; set; } = new List<object>();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetFriendlyName)]
    class RemoteGetFriendlyNameRequest : BaseRemoteElementRequest
    {
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetSubSystem)]
    class RemoteGetSubSystemRequest : BaseRemoteElementRequest
    {
    }

    /// <summary>
    /// Attribute get and set name the attribute with a CString, while RemoteWaitAttributeRequest
    /// uses a CComBSTR.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetAttribute)]
    class RemoteGetAttributeRequest : BaseRemoteElementWithTimeoutRequest
    {
        public CString AttributeName { get; set; } = new CString();
        public bool UseMonitorCoordinates { get; set; }
    }

    /// <summary>
    /// AttributeValue is a CComVariant, so one request shape carries values of any variant type.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.SetAttribute)]
    class RemoteSetAttributeRequest : BaseRemoteElementWithTimeoutRequest
    {
        public CString AttributeName { get; set; } = new CString();
        public CComVariant AttributeValue { get; set; } = new CComVariant();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetAllAttributes)]
    class RemoteGetAllAttributesRequest : BaseRemoteElementRequest
    {
        public bool UseMonitorCoordinates { get; set; }
    }

    /// <summary>
    /// Carries a second element id beside the inherited ElementId; both are uint.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.IsEqual)]
    class RemoteIsEqualRequest : BaseRemoteElementRequest
    {
        public uint OtherElementId { get; set; }
    }

    /// <summary>
    /// The click and write-text requests wrap payload types from the RuntimeCore UiElementRequests
    /// namespace, written with their full names.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.ClickWin32Msg)]
    class RemoteClickWin32MsgRequest : BaseRemoteElementRequest
    {
        public UiPath.Code.Shared.RuntimeCore.UiElementRequests.ClickWin32MsgRequest ClickWin32MsgData { get; set; } = new UiPath.Code.Shared.RuntimeCore.UiElementRequests.ClickWin32MsgRequest();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.ClickCtrlApi)]
    class RemoteClickCtrlApiRequest : BaseRemoteElementRequest
    {
        public UiPath.Code.Shared.RuntimeCore.UiElementRequests.ClickElementRequest ClickCtrlApiData { get; set; } = new UiPath.Code.Shared.RuntimeCore.UiElementRequests.ClickElementRequest();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.Scrape)]
    class RemoteScrapeRequest : BaseRemoteElementRequest
    {
        public ScrapeOptions ScrapeOptions { get; set; } = new ScrapeOptions();
    }

    /// <summary>
    /// ScrapeOptions here is the same mapped type that RemoteScrapeRequest carries, paired with a
    /// BSTR text and a long occurrence count.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.FindString)]
    class RemoteFindStringRequest : BaseRemoteElementRequest
    {
        public CComBSTR Text { get; set; } = new CComBSTR();
        public long NOccurence { get; set; }
        public ScrapeOptions ScrapeOptions { get; set; } = new ScrapeOptions();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.WaitDisappear)]
    class RemoteWaitDisappearRequest : BaseRemoteElementWithTimeoutRequest
    {
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.IsValid)]
    class RemoteIsValidRequest : BaseRemoteElementRequest
    {

    }

    /// <summary>
    /// This request and the next one share the ElementSendKeysRequest payload and differ only in
    /// their RequestId; the API variant uses ElementWriteTextRequest.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.WriteTextWin32Msg)]
    class RemoteWriteTextWin32MsgRequest : BaseRemoteElementRequest
    {
        public UiPath.Code.Shared.RuntimeCore.UiElementRequests.ElementSendKeysRequest SendKeysData { get; set; } = new UiPath.Code.Shared.RuntimeCore.UiElementRequests.ElementSendKeysRequest();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.WriteTextGenerateSendKeys)]
    class RemoteWriteTextGenerateSendKeysRequest : BaseRemoteElementRequest
    {
        public UiPath.Code.Shared.RuntimeCore.UiElementRequests.ElementSendKeysRequest SendKeysData { get; set; } = new UiPath.Code.Shared.RuntimeCore.UiElementRequests.ElementSendKeysRequest();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.WriteTextApi)]
    class RemoteWriteTextApiRequest : BaseRemoteElementRequest
    {
        public UiPath.Code.Shared.RuntimeCore.UiElementRequests.ElementWriteTextRequest WriteTextData { get; set; } = new UiPath.Code.Shared.RuntimeCore.UiElementRequests.ElementWriteTextRequest();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.ScrollWin32Msg)]
    class RemoteScrollWin32MsgRequest : BaseRemoteElementRequest
    {
        public RemoteScrollData RemoteScrollData { get; set; } = new RemoteScrollData();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.ScrollApi)]
    class RemoteScrollApiRequest : BaseRemoteElementRequest
    {
        public RemoteScrollData RemoteScrollData { get; set; } = new RemoteScrollData();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.SetFocus)]
    class RemoteSetFocusRequest : BaseRemoteElementRequest
    {

    }

    /// <summary>
    /// Derives from BaseRemoteElementRequest, not the timeout base, so its only Timeout is this
    /// int.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.WaitForReady)]
    class RemoteWaitForReadyRequest : BaseRemoteElementRequest
    {
        public WaitForReadyLevels WaitLevel { get; set; }
        public int Timeout { get; set; }
    }

    /// <summary>
    /// This and the next three visibility queries carry no payload beyond the element id.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetVisibilityLevel)]
    class RemoteGetVisibilityLevelRequest : BaseRemoteElementRequest
    {

    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetScrolledVisLevel)]
    class RemoteGetScrolledVisLevelRequest : BaseRemoteElementRequest
    {

    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetRelativeVisibility)]
    class RemoteGetRelativeVisibilityRequest : BaseRemoteElementRequest
    {

    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetElemVisibilityLevel)]
    class RemoteGetElemVisibilityLevelRequest : BaseRemoteElementRequest
    {

    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.GetServerCitrixAppWndHandles)]
    class RemoteGetServerCitrixAppWndHandlesRequest : BaseRemoteElementRequest
    {

    }

    /// <summary>
    /// Adds a server window handle and a RemoteControlType to the element id.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetRemoteAppServerWndInfo)]
    class RemoteGetAppServerWndInfoRequest : BaseRemoteElementRequest
    {
        public HWND HServerWnd { get; set; } = new HWND();
        public RemoteControlType RemoteControlType { get; set; }
    }

    /// <summary>
    /// Not tied to an element; WndsNo is an int count and LocalWndInfo becomes a C++
    /// WndConversionInfo through TypeMapping.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetServerWndHandleFromClientWndInfo)]
    class RemoteGetServerWndHandleFromClientWndInfoRequest : BaseRemoteRequest
    {
        public RemoteControlType RemoteControlType { get; set; }
        public int WndsNo { get; set; }

        [TypeMapping(GenLanguage.Cpp, "WndConversionInfo")]
        public object LocalWndInfo { get; set; } = new object();
    }

    /// <summary>
    /// Carries only the inherited ClientPid and RequestId.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.CleanupPid)]
    class RemoteCleanupPidRequest : BaseRemoteRequest
    {

    }

    /// <summary>
    /// Grouped focus parameters that RemoteFromFocusRequest sends as one Data member.
    /// </summary>
    class RemoteFromFocusData
    { 
        public HWND HTargetWnd { get; set; } = new HWND();
        public SelectorStrategy SelectorStrategy { get; set; }
        public bool IsPreferredWin32Element { get; set; }
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.CreateElementFromFocus)]
    class RemoteFromFocusRequest : BaseRemoteRequest
    {
        public RemoteFromFocusData Data { get; set; } = new RemoteFromFocusData();
    }

    /// <summary>
    /// Names the attribute with a CComBSTR, unlike the get and set requests, which use CString.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.WaitAttribute)]
    class RemoteWaitAttributeRequest : BaseRemoteElementWithTimeoutRequest
    {
        public CComBSTR AttributeName { get; set; } = new CComBSTR();
        public CComVariant AttributeValue { get; set; } = new CComVariant();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.Activate)]
    class RemoteActivateRequest : BaseRemoteElementWithTimeoutRequest
    {

    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.FindTableParent)]
    class RemoteFindTableParentRequest : BaseRemoteElementRequest
    {

    }

    /// <summary>
    /// The descriptor list is object-typed in C# and becomes a vector of RemoteColumnDescriptor in
    /// C++.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.ExtractMetadata)]
    class RemoteExtractMetadataRequest : BaseRemoteElementWithTimeoutRequest
    {
        [TypeMapping(GenLanguage.Cpp, "std::vector<UiPath::DataScraping::RemoteColumnDescriptor>")]
        public List<object> RemoteColumnDescriptors { get; set; } = new List<object>();
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.ExtractData)]
    class RemoteExtractDataRequest : BaseRemoteElementWithTimeoutRequest
    {
        public string Xml { get; set; } = string.Empty;
    }

    /// <summary>
    /// Wraps InjectAndRunJsElementRequest, which has its own JSON names and a millisecond timeout
    /// apart from this class's members.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.InjectAndRunJs)]
    class RemoteInjectAndRunJsRequest : BaseRemoteElementRequest
    {
        public UiPath.Code.Shared.RuntimeCore.UiElementRequests.InjectAndRunJsElementRequest InjectAndRunJsRequest { get; set; } = new UiPath.Code.Shared.RuntimeCore.UiElementRequests.InjectAndRunJsElementRequest();
    }

    /// <summary>
    /// Both strings default to empty rather than null.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.RunJs)]
    class RemoteRunJsRequest : BaseRemoteElementRequest
    {
        public string ScriptName { get; set; } = string.Empty;
        public string InputArguments { get; set; } = string.Empty;
    }
    [CppConstructorValue("RequestId", RemoteDriverRequest.CloseApp)]
    class RemoteCloseAppRequest : BaseRemoteElementWithTimeoutRequest 
    {
    }
    /// <summary>
    /// Launch parameters sent as one Data member of RemoteStartRemoteAppRequest; the three strings
    /// start empty and Timeout is a long.
    /// </summary>
    class RemoteStartRemoteAppData
    {
        public string Selector { get; set; } = string.Empty;

        public string Command { get; set; } = string.Empty;

        public string Arguments { get; set; } = string.Empty;

        public long Timeout { get; set; }

        public StartApplicationFlags StartApplicationFlags { get; set; }
    }

    [CppConstructorValue("RequestId", RemoteDriverRequest.StartRemoteApp)]
    class RemoteStartRemoteAppRequest : BaseRemoteElementRequest
    {
        public RemoteStartRemoteAppData Data { get; set; } = new RemoteStartRemoteAppData();
    }


    [CppConstructorValue("RequestId", RemoteDriverRequest.GetElementScaleFactor)]
    class RemoteGetElementScaleFactorRequest : BaseRemoteElementRequest
    {

    }

    /// <summary>
    /// Carries only the inherited ClientPid and RequestId.
    /// </summary>
    [CppConstructorValue("RequestId", RemoteDriverRequest.GetRemoteResolutionInfo)]
    class RemoteGetRemoteResolutionInfoRequest : BaseRemoteRequest
    {

    }
}
