/*
 * Numbers the requests and target types used for native host and remote communication. Each enum
 * starts at 0 and its members take consecutive values. Each ends with a Count member whose value
 * equals the number of members before it, so Count can size tables or bound range checks. New
 * members must go just before Count to keep existing values and Count correct, because inserting
 * one earlier renumbers every later member.
 */
using UiPath.CodeGenerator.Annotations.Common;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;
using UiPath.Common;

namespace UiPath.Code.Shared.NativeHostRequests
{
    /// <summary>
    /// Handshake is 0 and SetBrowserData is 8, so Count is 9.
    /// </summary>
    enum NativeHostRequestId
    {
        Handshake = 0,
        GetBrowserHwndForTabId,
        CanLoadDriverInBrowserExtension,
        GetDriverVersionsEmbeddedInExtension,
        IsProfileWindow,
        BrowserDriverRequest,
        GetActiveTabId,
        GetBrowserData,
        SetBrowserData,

        Count
    }
}

namespace UiPath.Code.Shared.RemoteRequests
{
    /// <summary>
    /// Invalid takes 0, the default of an unset field. Real types therefore run from 1
    /// (MicrosoftRemoteDesktop) to 9 (AmazonWorkSpaces_PCoIP), and Count is 10 because it counts
    /// Invalid too.
    /// </summary>
    enum RemoteControlType
    {
        Invalid = 0,
        MicrosoftRemoteDesktop,
        MicrosoftRemoteApp,
        CitrixDesktop,
        CitrixApp,
        CitrixApp_WindowedMode,
        VMwareHorizonDesktop,
        VMwareHorizonApp,
        AmazonWorkSpaces_DCV,
        AmazonWorkSpaces_PCoIP,

        Count
    }

    /// <summary>
    /// Values follow declaration order, from DestroyElements at 0 to BrowserDialogScopeTeardown at
    /// 132, so Count is 133. For example, GetAttribute is 12 and BrowserNavigate is 56.
    /// </summary>
    enum RemoteDriverRequest
    {
        DestroyElements = 0,
        GetElementFromPoint,
        GetElementFromWnd,
        GetElementFromRemoteWndId,
        GetElementFromPointAsTopLevel,
        GetElementBounds,
        GetParent,
        GetFrameParent,
        GetTopParent,
        SearchRemote,
        GetFriendlyName,
        GetSubSystem,
        GetAttribute,
        SetAttribute,
        GetAllAttributes,
        IsEqual,
        ClickWin32Msg,
        ClickCtrlApi,
        Scrape,
        FindString,
        WaitDisappear,
        IsValid,
        WriteTextWin32Msg,
        WriteTextApi,
        WriteTextGenerateSendKeys,
        ScrollWin32Msg,
        ScrollApi,
        SetFocus,
        WaitForReady,
        GetVisibilityLevel,
        GetScrolledVisLevel,
        GetRelativeVisibility,
        GetElemVisibilityLevel,
        GetServerCitrixAppWndHandles,
        GetRemoteAppServerWndInfo,
        GetServerWndHandleFromClientWndInfo,
        CleanupPid,
        CreateElementFromFocus,
        WaitAttribute,
        Activate,
        ExtractData,
        InjectAndRunJs,
        CloseApp,
        StartRemoteApp,
        GetElementScaleFactor,
        GetRemoteResolutionInfo,
        GetAncestryInfo,
        GetSelectorAttributeNames,
        GetSelectorAttributeValues,
        ShouldBringIntoView,
        CanAccessElementProcess,
        HasDisabledState,
        SupportsDebugger,
        StartRemoteBrowser,
        BrowserCreateFromElement,
        BrowserGetElement,
        BrowserNavigate,
        BrowserOpenTab,
        BrowserClose,
        BrowserRefresh,
        BrowserStop,
        BrowserGoHome,
        BrowserGoBack,
        BrowserGoForward,
        BrowserActivate,
        BrowserGetName,
        BrowserSetName,
        BrowserWaitPage,
        BrowserFindFirst,
        BrowserClone,
        BrowserDestroy,
        BrowserGetBrowserData,
        BrowserSetBrowserData,
        BrowserAttachDebugger,
        BrowserDetachDebugger,
        BrowserSupportsDebugger,
        BrowserGetBrowserExePath,
        BrowserGetViewportRegion,
        WindowCreateFromElement,
        WindowCreateFromActiveWindow,
        WindowDestroy,
        WindowClose,
        WindowMinimize,
        WindowMaximize,
        WindowRestore,
        WindowHide,
        WindowShow,
        WindowMove,
        WindowBringToForeground,
        RunMatching,
        MatchTopTags,
        ScrapeMultipleElements,
        GetAttributeForElements,
        GetApplicationWindows,
        ExtractMetadata,
        FindTableParent,
        MatchSelectors,
        FindSelectors,
        SendSapVKey,
        GetActiveXTypeInfo,
        GetWhereClause,
        SelectFromWhereClause,
        GetTaskMiningInfoFromPoint,
        GetTaskMiningInfoFromFocus,
        GetWindowState,
        TakeScreenShot,
        MouseWheelDebugger,
        BrowserTakeScreenShotFullPage,
        SendProjectSettings,
        RunJs,
        FindTreeContainer,
        FindTreeNodeContainer,
        Tree_GetNodePath,
        Tree_GetAllPaths,
        Tree_ExpandPath,
        StartLogging,
        CollectLogging,
        StartWebRequestMonitoring,
        StopWebRequestMonitoring,
        AnyWebRequestsInFlight,
        GetSelectedItem,
        GetSelectedItems,
        SetSelectedItems,
        GetAllItems,
        GetAllAttributeNames,
        GetAllColumns,
        GetSupportedActions,
        GetRemoteExtensionType,
        ExecuteBrowserDriverRequest,
        GetBulkAncestryInfo,
        /// <summary>
        /// The three dialog-scope requests take 130, 131 and 132, in setup, check, teardown order.
        /// </summary>
        BrowserDialogScopeSetup,
        BrowserDialogScopeCheck,
        BrowserDialogScopeTeardown,

        /// <summary>
        /// Count stays last. A request added after Count would get 134 while Count stayed at 133
        /// and no longer covered it.
        /// </summary>
        Count
    }
}
