namespace Ralmera.TTermCore
{
    /// <summary>
    /// Event ids that the engine passes to TTSession.eventDispatcher; they follow the NEV_ and
    /// NEVX_ numbers in ttdefs. The host screen update events have no NEV_ number and follow
    /// NEVX_ON_HISTORY_CHANGED.
    /// </summary>
    public enum TTermEvents
    {
        ConnectState = ttdefs.NEV_CONNECT,
        FieldEnter = ttdefs.NEV_FIELDENTER,
        FieldExit = ttdefs.NEV_FIELDEXIT,
        FieldModify = ttdefs.NEV_FIELDMODIFY,
        KeyboardStateChange = ttdefs.NEV_KBDSTATECHANGE,
        Printing = ttdefs.NEV_PRINTING,
        Pause = ttdefs.NEV_PAUSE,
        Capture = ttdefs.NEV_CAPTURE,
        EmChanged = ttdefs.NEV_EMCHANGED,
        CommChanged = ttdefs.NEV_COMMCHANGED,
        FtChanged = ttdefs.NEV_FTCHANGED,
        ImageChanged = ttdefs.NEV_IMAGECHANGED,
        ImageSizeChanged = ttdefs.NEV_IMAGESIZECHANGED,
        ScreenUpdate2 = ttdefs.NEV_SCREEN_UPDATE2,
        HotspotUpdate = ttdefs.NEV_HOTSPOT_UPDATE,
        ScrollAction = ttdefs.NEV_SCROLL_ACTION,
        HostQuiet = ttdefs.NEV_HOSTQUIET,
        WatchString = ttdefs.NEV_WATCHSTRING,
        BeforeConnect = ttdefs.NEV_BEFORE_CONNECT,
        WatchScreenString = ttdefs.NEV_WATCHSCREENSTRING,
        Macro = ttdefs.NEV_MACRO,
        AppMessage = ttdefs.NEV_APPMSG,
        QueryUser = ttdefs.NEV_QUERYUSER,
        ScriptRun = ttdefs.NEV_SCRIPTRUN,
        UserMessage = ttdefs.NEV_USERMESSAGE,
        SessionState = ttdefs.NEV_SESSION_STATE,
        PromptLogin = ttdefs.NEV_PROMPT_LOGIN,
        PromptLoginParam = ttdefs.NEV_PROMPT_LOGIN_PARAM,
        PrintOpen = ttdefs.NEV_PRINT_OPEN,
        PrintClose = ttdefs.NEV_PRINT_CLOSE,
        PrintData = ttdefs.NEV_PRINT_DATA,
        FileAvailable = ttdefs.NEV_FILE_AVAILABLE,
        ProfileLoaded = ttdefs.NEV_PROFILE_LOADED,
        AttrMapLoaded = ttdefs.NEV_ATTRMAP_LOADED,
        SelectionChanged = ttdefs.NEV_SELECTION_CHANGED,
        ScrollIntoView = ttdefs.NEV_SCROLL_INTO_VIEW,
        CursorAttributesChanged = ttdefs.NEV_CURSOR_ATTRIBUTES,
        AuxportOpen = ttdefs.NEV_AUXPORT_OPEN,
        AuxportClose = ttdefs.NEV_AUXPORT_CLOSE,
        AuxportData = ttdefs.NEV_AUXPORT_DATA,
        Error = ttdefs.NEV_ERROR,
        ImageUpdate = ttdefs.NEVX_IMAGE_CHANGED,
        CursorMoved = ttdefs.NEVX_ON_CURSOR_MOVED,
        HistoryChanged = ttdefs.NEVX_ON_HISTORY_CHANGED,
        TabStopSet,
        TabStopCleared,
        TabStopCleared2,
        SetHeldString,
        ReplyPending,
        SoftReset,
        HardReset,
        Beep
    }

    /// <summary>
    /// State codes of a WatchString event: watching started, then stopped with the match.
    /// </summary>
    public enum WatchScreenStates
    {
        WS_START,
        WS_STOP
    }
}
