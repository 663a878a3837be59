/*
 * Declares the interop enums for element ancestry options, event and input modes, search scopes,
 * key modifiers, licensing, logging, mouse buttons, OCR, sessions, selection, selector settings,
 * scrolling and triggers. Some are [Flags] bit sets whose single options are distinct powers of
 * two, meant to be combined with OR. The others are plain sequences, where an unassigned member
 * takes the previous value plus one. Values come from declaration order or explicit assignment, so
 * reordering or inserting members changes their numbers.
 */
using System;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.InteropDefines
{
    /// <summary>
    /// Each flag is a separate bit from 0x1 to 0x2000, so options combine by OR. For example,
    /// GetAllAncestors | GetSiblings | UseOnlyAA is 0x1 + 0x4 + 0x80 = 0x85, and EmptyAncestryFlags
    /// (0) means no option is set.
    /// </summary>
    [Prefix("Ui", "Idl")]
    [SkipValueToString("None")]
    [CppAddConversionFromInterop("Ui")]
    [Flags]
    enum AncestryInfoFlags
    {
        EmptyAncestryFlags = 0,
        GetAllAncestors = 0x1,
        GetAllAttributes = 0x2,
        GetSiblings = 0x4,
        GetSelectorIndex = 0x8,
        IsRemoteDesktopElement = 0x10,
        IsCitrixAppWindowedModeElement = 0x20,
        AllowTopHtml = 0x40,
        UseOnlyAA = 0x80,
        UseDomAriaMethods = 0x100,
        GetTopLevelSiblings = 0x200,
        EnsureUniqueMatchSelectorIndex = 0x400,
        UseChromiumTweaks = 0x800,
        GetLiveAttributeValuesForConstraints = 0x1000,
        SkipDefaultSelectorPolicy = 0x2000
    }

    /// <summary>
    /// The only member is 1, so a DomStrategy field left at its default of 0 matches no named
    /// member.
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum DomStrategy
    {
        UiAutomation = 1
    }

    [Prefix("Ui", "Idl")]
    enum EventMode
    {
        UI_EVENT_FORWARD = 0,
        UI_EVENT_BLOCK = 1
    }

    [Prefix("Ui", "Idl")]
    enum EventType
    {
        UI_EVENT_ASYNCHRONOUS = 0,
        UI_EVENT_SYNCHRONOUS = 1
    }

    /// <summary>
    /// The values start at 1 and have no zero member. UI_HIGHLIGHT_NODE_AND_CLIPPING is 3, the sum
    /// of NODE (1) and CLIPPING (2), although the enum has no [Flags] attribute, and
    /// PREFER_CLIPPING takes 4.
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum HighlightMode
    {
        UI_HIGHLIGHT_NODE = 1,
        UI_HIGHLIGHT_CLIPPING = 2,
        UI_HIGHLIGHT_NODE_AND_CLIPPING = 3,
        UI_HIGHLIGHT_PREFER_CLIPPING = 4
    }

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum InputMethod
    {
        UI_HARDWARE_EVENTS = 0,
        UI_WIN32_MSG = 1,
        UI_CONTROL_API = 2,
        UI_DEBUGGER = 3
    }

    /// <summary>
    /// UI_FIND_SCOPE_FIRST and UI_FIND_SCOPE_LAST are bound aliases, 0 and 5, equal to
    /// UI_FIND_CHILDREN and UI_FIND_PROCESS_GROUP. A check FIRST &lt;= v &lt;= LAST therefore
    /// accepts exactly the six real scopes, and a scope added after PROCESS_GROUP needs LAST moved
    /// with it.
    /// </summary>
    [Prefix("Ui", "Idl")]
    [SkipValueToString("UI_FIND_SCOPE_FIRST")]
    [SkipValueToString("UI_FIND_SCOPE_LAST")]
    [CppAddConversionFromInterop("Ui")]
    enum FindScope
    {
        UI_FIND_SCOPE_FIRST = 0,
        UI_FIND_CHILDREN = UI_FIND_SCOPE_FIRST,
        UI_FIND_DESCENDANTS = 1,
        UI_FIND_TOP_LEVELS = 2,
        UI_FIND_PROCESS = 3,
        UI_FIND_THREAD = 4,
        UI_FIND_PROCESS_GROUP = 5,
        UI_FIND_SCOPE_LAST = 5
    }

    /// <summary>
    /// Alt, Ctrl, Shift and Win are the bits 1, 2, 4 and 8, and each named combination is their OR,
    /// for example UI_KEY_ShiftAltCtrl = 4|1|2 = 7 and UI_KEY_WinShiftAltCtrl = 15. UI_KEY_Any is
    /// 0xffff, with all 16 low bits set, so it contains every single modifier bit.
    /// </summary>
    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    [Flags]
    enum KeyModifier
    {
        UI_KEY_Any = 0xffff,
        UI_KEY_None = 0,
        UI_KEY_Alt = (1 << 0),
        UI_KEY_Ctrl = (1 << 1),
        UI_KEY_AltCtrl = UI_KEY_Alt | UI_KEY_Ctrl,
        UI_KEY_Shift = (1 << 2),
        UI_KEY_ShiftAlt = UI_KEY_Shift | UI_KEY_Alt,
        UI_KEY_ShiftCtrl = UI_KEY_Shift | UI_KEY_Ctrl,
        UI_KEY_ShiftAltCtrl = UI_KEY_Shift | UI_KEY_Alt | UI_KEY_Ctrl,
        UI_KEY_Win = (1 << 3),
        UI_KEY_WinAlt = UI_KEY_Win | UI_KEY_Alt,
        UI_KEY_WinCtrl = UI_KEY_Win | UI_KEY_Ctrl,
        UI_KEY_WinAltCtrl = UI_KEY_Win | UI_KEY_Alt | UI_KEY_Ctrl,
        UI_KEY_WinShift = UI_KEY_Win | UI_KEY_Shift,
        UI_KEY_WinShiftAlt = UI_KEY_Win | UI_KEY_Shift | UI_KEY_Alt,
        UI_KEY_WinShiftCtrl = UI_KEY_Win | UI_KEY_Shift | UI_KEY_Ctrl,
        UI_KEY_WinShiftAltCtrl = UI_KEY_Win | UI_KEY_Shift | UI_KEY_Alt | UI_KEY_Ctrl
    }

    [Prefix("Ui", "Idl")]
    enum Licence
    {
        UI_LICENCE_NONE = 0,
        UI_LICENCE_PERPETUAL = 1,
        UI_LICENCE_SUBSCRIPTION = 2,
        UI_LICENCE_EXPIRE_DATE = 3
    }

    /// <summary>
    /// Values rise in the order listed, from UI_LOG_VERBOSE at 0 to UI_LOG_FATAL at 4.
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum LogLevel
    {
        UI_LOG_VERBOSE,
        UI_LOG_INFO,
        UI_LOG_WARNING,
        UI_LOG_ERROR,
        UI_LOG_FATAL
    };

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum MouseButton
    {
        UI_BTN_LEFT = 0,
        UI_BTN_RIGHT = 1,
        UI_BTN_MIDDLE = 2,
        UI_BTN_ANY = 3, // left or right
    }

    [Prefix("Ui", "Idl")]
    enum OCRCorrectionMode
    {
        UI_OCM_NONE = 0,
        UI_OCM_STANDARD = 1,
        UI_OCM_ADVANCED = 2
    }

    [Prefix("Ui", "Idl")]
    enum OCREngine
    {
        UI_OCR_TESSERACT = 0,
        UI_OCR_MODI = 1,
    };

    /// <summary>
    /// UI_OEM_DEFAULT has its own value, 3, and is not an alias of any other mode.
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum OCREngineMode
    {
        UI_OEM_TESSERACT_ONLY = 0,
        UI_OEM_CUBE_ONLY = 1,
        UI_OEM_TESSERACT_CUBE_COMBINED = 2,
        UI_OEM_DEFAULT = 3,
    }

    /// <summary>
    /// The values are distinct bits, so they can be OR'ed into one mask, for example CONNECTED |
    /// SKIP_RD_RIGHTS = 5, even though the enum carries no [Flags] attribute.
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum OpenSessionFlags
    {
        UI_OSF_CONNECTED = 0x00000001,      // 1
        UI_OSF_PREFER_CONSOLE = 0x00000002, // 2
        UI_OSF_SKIP_RD_RIGHTS = 0x00000004  // 4
    };

    /// <summary>
    /// Keys start at 1, so default(OptionKey), which is 0, names no key.
    /// </summary>
    enum OptionKey
    {
        TS_CONNECT_PREFERRED_WIDTH = 1,
        TS_CONNECT_PREFERRED_HEIGHT = 2,
        TS_CONNECT_PREFERRED_DEPTH = 3,
        TS_CONNECT_FONT_SMOOTHING = 4 // 0 for disabled/1 for enabled
    }

    /// <summary>
    /// Meant for
    ///     - MouseDown
    ///     - MouseUp
    ///     - DoubleClick
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum RelativeTo
    {
        /// <summary>
        /// Implicit values run from 0 for UI_REL_TO_TOPLEFT to 4 for UI_REL_TO_CENTER.
        /// </summary>
        UI_REL_TO_TOPLEFT,
        UI_REL_TO_TOPRIGHT,
        UI_REL_TO_BOTTOM_LEFT,
        UI_REL_TO_BOTTOM_RIGHT,
        UI_REL_TO_CENTER
    }

    /// <summary>
    /// Describes in which direction (vertically or horizontally) or range of the scroll bar the scrolling is done.
    /// </summary>
    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum ScrollType
    {
        /// <summary>
        /// Scroll to the next line (up or down, depending on the sign of the amount parameter in the scrolling function)
        /// </summary>
        Line,
        /// <summary>
        /// Scroll to the next page (up or down, depending on the sign of the amount parameter in the scrolling function)
        /// </summary>
        Page,
        /// <summary>
        /// Scroll to the top/start or bottom/end of the scroll area (depending on the sign of the amount parameter in the scrolling function)
        /// </summary>
        Complete,
        /// <summary>
        /// Scroll with an absolute percentage of the full scroll range (min will be 0, max depends on the control)
        /// </summary>
        Percentage,
        /// <summary>
        /// Scroll until the UI element is visible
        /// </summary>
        IntoView
    }

    /// <summary>
    /// Only UI_SEARCH_SUCCESS is 0, and each value from 1 to 5 names a distinct failure, so a test
    /// against zero separates success from any failure.
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum SearchResultCode
    {
        UI_SEARCH_SUCCESS = 0,
        UI_SEARCH_INVALID_PARAMS = 1,
        UI_SEARCH_CANNOT_ACCESS_TARGET_APP = 2,
        UI_SEARCH_START_ELEMENT_HAS_BECOME_INVALID = 3,
        UI_SEARCH_CANCELED = 4,
        UI_SEARCH_ELEMENT_NOT_FOUND = 5
    }

    /// <summary>
    /// UiSelectionNone is 0 and the two allow options are the bits 1 and 2, which combine to 3 even
    /// without [Flags].
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum SelectionFlags
    {
        UiSelectionNone = 0,
        UiSelectionAllowAltTab = 1,
        UiSelectionAllowCtrlTab = 2
    }

    [Prefix("Ui", "Idl")]
    enum SelectionMode
    {
        UI_LIVE,
        UI_FROZEN
    };

    [Prefix("Ui", "Idl")]
    enum SelectionType
    {
        UI_SELECT_NODE,
        UI_SELECT_REGION,
        UI_SELECT_WINDOW
    }

    /// <summary>
    /// The two options occupy separate bits, 0x1 and 0x1000, so XML with multiline output is
    /// 0x1001. No member is 0.
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum SelectorSerializationFlags
    {
        UI_SELECTOR_SERIALIZATION_XML = 0x1,
        UI_SELECTOR_SERIALIZATION_MULTILINE = 0x1000
    }

    /// <summary>
    /// Implicit values run from USS_DEFAULT at 0 to USS_AUTO at 4. USS_LAST_VALUE follows at 5, so
    /// it equals the number of strategies before it, and it must stay last for that to hold.
    /// </summary>
    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum SelectorStrategy
    {
        USS_DEFAULT = 0,
        USS_AA_ONLY,
        USS_WND_ONLY,
        USS_UIA_ONLY,
        USS_AUTO,
        USS_LAST_VALUE
    }

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum SimulateEventType
    {
        UI_EVENT,
        UI_MOUSE_EVENT,
        UI_KEYBOARD_EVENT
    }

    /// <summary>
    /// Zero means no flags, and PRESERVE_ARGUMENTS at 0x1 is the only option bit.
    /// </summary>
    [CppAddConversionFromInterop("")]
    [Flags]
    [SkipValueToString("None")]
    enum StartApplicationFlags
    {
        START_APPLICATION_NO_FLAGS = 0x0,
        START_APPLICATION_PRESERVE_ARGUMENTS = 0x1
    };

    /// <summary>
    /// Down is 1 and Up is 2, with no zero member, so a TriggerMode field left at 0 matches
    /// neither.
    /// </summary>
    [Prefix("Ui", "Idl")]
    enum TriggerMode
    {
        UiTriggerDown = 1,
        UiTriggerUp = 2
    }
}
