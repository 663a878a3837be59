/*
 * Enumerations shared by the session interface, its data classes and its event arguments. Some are
 * flag sets built from powers of two and combined with bitwise OR. The rest are ordinal codes
 * whose implicit numbering follows declaration order, so inserting a member shifts every later
 * value.
 */
using System;

namespace Ralmera.TTermCore
{
    public enum HostQuietState
    {
        hqTimeout = 0,
        hqHostQuiet = 1
    };

    /// <summary>
    /// There is no [Flags] attribute, but each value is a distinct bit, so options can be combined:
    /// foIncludeHistory with foCaseSensitive is 3.
    /// </summary>
    internal enum FindOptions
    {
        foIncludeHistory = 0x01,
        foCaseSensitive = 0x02,
        foWholeWords = 0x04,
        foSearchEntire = 0x08
    };

    public enum CommConnectState
    {
        ccsDisconnected = 0, ccsConnected = 1, ccsConnecting = 2,
        ccsDisconnecting = 3
    };

    public enum FieldGetMode
    {
        FF_FIRST = 0, FF_LAST, FF_NEXT, FF_PREV
    }

    public enum CursorStyle
    {
        /// <summary>
        /// Numbering starts at 1, so a default CursorStyle value of 0 names no member.
        /// </summary>
        csFullBlock = 1, csSmallBlock = 2,
        csHorizontalLine = 3, csVerticalLine = 4
    };

    // MacroParserOptions

    [Flags]
    public enum MacroParserOptions
    {
        /// <summary>
        /// Composites are built with +, which equals bitwise OR here because the bits are distinct:
        /// mpoEmkeys is 1 + 2 = 3 and mpoFullMacro is 7.
        /// </summary>
        mpoAllowCEscapes = 1,
        mpoAllowEmkeys = 2,
        mpoAllowFuncs = 4,
        mpoRaw = 0,
        mpoSimple = mpoAllowCEscapes,
        mpoEmkeys = (mpoAllowCEscapes + mpoAllowEmkeys),
        mpoFullMacro = (mpoAllowCEscapes + mpoAllowEmkeys + mpoAllowFuncs)
    }

    public enum LicenseErrorType
    {
        noError = 0,
        errInvalidJson,
        errInvalidSignature,
        errMissingKeys,
        errInvalidProduct,
        errNonSpecific,
        errNoLicense,
        errLicenseServer
    }
    /// <summary>
    /// Has the same names and values as LicenseErrorType but is a separate type, so converting
    /// between the two needs a cast through the underlying int.
    /// </summary>
    public enum LicenseCertificateErrorType
    {
        noError = 0,
        errInvalidJson,
        errInvalidSignature,
        errMissingKeys,
        errInvalidProduct,
        errNonSpecific,
        errNoLicense,
        errLicenseServer
    }

    // Line Attributes
    public enum LineAttribute
    {
        laNormal = 0,
        laDoubleWidth = 1,
        laDoubleHeightTop = 2,
        laDoubleHeightBottom = 4,
        laQuadWidth = 8,
        /// <summary>
        /// laHistory is 64, leaving 16 and 32 unassigned.
        /// </summary>
        laHistory = 64
    }
    // Screen Region Type values
    public enum ScreenRegionType
    {
        srRectangular,
        srWrap
    }
    // Zone values for DispClear
    [Flags]
    public enum ScreenSelectionZones
    {
        /// <summary>
        /// scrAll is scrDisplay | scrHistory, that is 1 + 2.
        /// </summary>
        scrDisplay = 1,
        scrHistory = 2,
        scrAll = 3
    }

    // Pause States
    [Flags]
    public enum PauseStates
    {
        psSelect = 1,
        psHistory = 2,
        psEmulation = 4,
        /// <summary>
        /// psUser is 0x1000 (4096), well above the low bits used by the other pause states.
        /// </summary>
        psUser = 0x1000
    }

    public enum PrintScreenValues
    {
        prsScreen = 0, prsSelected = 1
    }

    public enum DataTagValues
    {
        dtExternal = 0,
        dtComms,
        dtEmul,
        dtMouse,
        dtKeyString,
        dtKeyboard,
        dtPaste,
        dtIme,
        dtMacro,
        dtHotspot,
        dtScript,
        dtHllapi,
        dtKbdText,
        dtKbdMacro,
        dtDisconnectMacro,
        dtShutdownMacro,
        dtUnknown,
        /// <summary>
        /// dtUnknown is implicitly 16, and dtCustom jumps to 1000, so values 17 to 999 have no
        /// member.
        /// </summary>
        dtCustom = 1000
    }

    // KeyAction
    public enum KeyAction
    {
        kaKeyDown = 1,
        kaKeyUp = 2,
        kaKeyRepeat = 3
    }

    // KeyboardState
    public enum KeyboardState
    {
        KB_READY = 0,
        KB_LOCKED,
        KB_BUSY
    }

    // MessageEvent values
    public enum MessageLevelValues
    {
        ML_CRITICAL = 1,
        ML_ERROR = 2,
        ML_WARNING = 3,
        ML_INFORMATION = 4,
        /// <summary>
        /// ML_DEBUGNOTICE is 9, leaving 5 to 8 unnamed.
        /// </summary>
        ML_DEBUGNOTICE = 9
    }

    // MouseButton values
    [Flags]
    public enum MouseButtonValues
    {
        mbNone = 0,
        /// <summary>
        /// mbLeft follows mbNone = 0 and so is 1; each later button shifts left one bit, giving 2,
        /// 4, 8 and 16.
        /// </summary>
        mbLeft,
        mbRight = mbLeft << 1,
        mbMiddle = mbRight << 1,
        mbAux1 = mbMiddle << 1,
        mbAux2 = mbAux1 << 1
    }

    // MouseEvent values
    [Flags]
    public enum MouseEvent
    {
        mevClick = 1,
        mevRelease = 2,
        mevDoubleClick = 4,
        mevScrollX = 8,
        mevScrollY = 16
    }

    public enum MouseAction
    {
        maNone = 0,
        maSelectRect,
        maSelectWrap,
        maDragScreen,
        maMarkWord,
        maSendWord,
        maPopupMenu,
        maMoveCursor,
        maCopyWord,
        maSelectRectMoveCursor,
        maSelectWrapMoveCursor,
        maSendText,
        maRunScript,
        maSelectRectMacro,
        maSelectWrapMacro,
        maCharInfo,
        /// <summary>
        /// maLast aliases maCharInfo (15), so an action added after maCharInfo also needs maLast
        /// moved for it to stay the highest value.
        /// </summary>
        maLast = maCharInfo
    }

    public enum SessionRunState
    {
        srsPreStart = 0,
        srsStarting,
        srsError,
        srsRunning,
        srsShuttingDown,
        srsShutDown
    }

    public enum ScrollDirection { SD_VERTICAL, SD_HORIZONTAL };

    public enum ScrollType
    {
        ST_LINE_UP, ST_PAGE_UP,
        ST_LINE_DOWN, ST_PAGE_DOWN,
        ST_BOTTOM, ST_TOP
    }

    // Emulator Common Field Attributes for emGetField
    [Flags]
    public enum CommonFieldAttributes : uint
    {
        CFA_PROTECTED = 1,
        CFA_MDT = 2,
        CFA_DISP_SEL_DETECT = 4,
        CFA_HIGHLIGHT = 8,
        CFA_HIDDEN = 0x10,
        CFA_RJUSTIFY = 0x20,
        CFA_RESETATTRS = 0x40,
        CFA_NOSPACES = 0x80,
        CFA_ADDACC = 0x100,
        CFA_COMPAREACC = 0x200,
        CFA_PURENUMERIC = 0x400,
        CFA_KNLHIGHLIGHT = 0x800,
        CFA_KNLNOHIGHLIGHT = 0x1000,
        CFA_ALLCHARS = 0,
        /// <summary>
        /// The top four bits, covered by CFA_HIGHLIGHTMASK, hold a small code rather than
        /// independent flags: numeric 1, alphabetic 2, digits 3, cursor 4, protect 5, secure 6,
        /// with CFA_ALLCHARS as 0. Compare after masking, because a bit test misleads:
        /// CFA_PROTECTFIELD (0x50000000) &amp; CFA_NUMERIC is non-zero.
        /// </summary>
        CFA_NUMERIC = 0x10000000,
        CFA_ALPHABETIC = 0x20000000,
        CFA_DIGITS = (CFA_NUMERIC + CFA_ALPHABETIC),
        CFA_CURSORFIELD = 0x40000000,
        CFA_PROTECTFIELD = 0x50000000,
        CFA_SECUREFIELD = 0x60000000,
        CFA_HIGHLIGHTMASK = 0xF0000000,
        CFA_ALL = 0xffffffff
    }

    public enum CommonFieldVisual : uint
    {
        CFV_NORMAL = 0,
        CFV_BLANK = 1,
        CFV_BLINK = 2
    }

    // Screen capture flags
    [Flags]
    public enum CaptureFlagValues
    {
        capCompressed = 0x100,
    }

    // Hotspot update modes
    public enum HotspotUpdateValues
    {
        hsClearAll = 0,
        hsAdd,
        hsRemove,
        hsTextChanged
    }
    // PromptLoginFields modes
    [Flags]
    public enum PromptLoginFields
    {
        plHost = 1,
        plUsername = 2,
        plPassword = 4,
        plPassphrase = 8,
        /// <summary>
        /// Composites sum distinct bits: plHostUsernamePassword is 1 + 2 + 4 = 7 and plAll is 15.
        /// </summary>
        plHostUsername = plHost + plUsername,
        plHostUsernamePassword = plHost + plUsername + plPassword,
        plHostUsernamePassphrase = plHost + plUsername + plPassphrase,
        plAll = plHost + plUsername + plPassword + plPassphrase
    }

    public enum AppMessageIds
    {
        TM_CLOSE = 1,
        TM_SETWINDOWSTYLE,
        TM_SHOWMODULELABELS,
        TM_SHOWSTATUSBAR,
        TM_SHOWBUTTONS,
        TM_SHOWMENU,
        TM_STATUSLBL_CREATE,
        TM_STATUSLBL_DESTROY,
        TM_STATUSLBL_SETTEXT,
        TM_STATUSLBL_SETWIDTH,
        TM_SHOWPOPUPMENU,
        TM_MENUACTION,
        TM_CLOSEALL,
        TM_CAPTURESTART, TM_CAPTURESTOP,
        TM_FILESEND, TM_FILERECEIVE,
        TM_CONFIGCOLOURS, TM_CONFIGKEYBOARD, TM_CONFIGMOUSE,
        TM_CONFIGHOTSPOTS, TM_CONFIGMENUS, TM_CONFIGGENERAL,
        TM_CONFIGEM, TM_CONFIGCOMMS, TM_CONFIGFT,
        TM_EDITCOPYTOFILE, TM_EDITFIND, TM_EDITFINDNEXT,
        TM_PRINT,
        TM_FILENEW, TM_FILENEWDEFAULT, TM_FILENEWFILENAME, TM_FILEOPEN,
        TM_FILESAVE, TM_FILESAVEAS, TM_PRINTERSETUP,
        TM_VIEWFULLSCREEN, TM_VIEWTOOLBAR, TM_VIEWSTATUSBAR,
        TM_VIEWSESSIONPANEL, TM_VIEWPAGETABS,
        TM_HELPINDEX, TM_HELPCOMMS, TM_HELPFT,
        TM_HELPEM, TM_HELPABOUT, TM_HELPONTOPIC,
        TM_SHOWTOOLBAR,
        TM_CONFIG_RELOAD,
        TM_PREV_SESSION, TM_NEXT_SESSION,
        TM_CONFIG_CHANGED,
        TM_START_PRINTER,
        TM_SET_PASTE_UNDO,
        TM_HELP_ABOUT_VBAIDE,
        TM_WARNING_MESSAGE, TM_ERROR_MESSAGE,
        TM_SETNEWSESSIONFILE,
        TM_REDRAW_SCREEN,
        TM_FILESAVESHORTCUT,
        TM_SET_APP_TITLE,
        TM_EDITPASTE,
        TM_EDITCUT,
        TM_EDITCOPY,
        TM_EXECUTE,
        /// <summary>
        /// TM_EXECUTE is implicitly 66, so 67 has no member. An insertion earlier in the list
        /// shifts later values upward, and two insertions would make TM_EXECUTE equal 68 alongside
        /// TM_EDITCOPYAPPEND, which C# accepts without error.
        /// </summary>
        TM_EDITCOPYAPPEND = 68,
        TM_EDITCUTAPPEND,
        TM_SHOWRULER
    }
}
