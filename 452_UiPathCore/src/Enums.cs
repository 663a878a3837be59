using System;

namespace UiPath.Core
{
    public enum EventMode
    {
        EVENT_FORWARD,
        EVENT_BLOCK,
        // Names that the activities use.
        Asynchronous = EVENT_FORWARD,
        Synchronous = EVENT_BLOCK,
        Up = 2
    }

    public enum EventType
    {
        EVENT_ASYNCHRONOUS,
        EVENT_SYNCHRONOUS,
        // Names that the activities use.
        Mouse_Down = 2
    }

    [Flags]
    public enum SelectorSerializationFlags
    {
        Xml = 1,
        Multiline = 1 << 12,
        /// <summary>
        /// ID = 3 includes the Xml bit, so a flag test for Xml is also true for ID.
        /// </summary>
        ID = 3,          // backwards compat
        // Names that the designers use.
        Compact = 1 << 13,
        EncodeSpecialChars = 1 << 14
    }

    public enum SelectorStrategy
    {
        DEFAULT,
        AA_ONLY,
        WND_ONLY,
        UIA,
        UIA_ONLY,
        AUTO,
        // Names that the activities use.
        Default = DEFAULT,
        Auto = AUTO,
        // Names that the designers use.
        Runtime = DEFAULT,
        Full = DEFAULT
    }

    public enum SelectorOptions
    {
        DEFAULT,
        NO_INDEX
    }

    public enum FindScope
    {
        FIND_CHILDREN,
        FIND_DESCENDANTS,
        FIND_TOP_LEVELS,
        FIND_PROCESS,
        FIND_THREAD,
        // Names that the activities use.
        Direct = FIND_TOP_LEVELS,
        TOP_LEVEL = FIND_TOP_LEVELS,
        Children = FIND_DESCENDANTS,
        DIRECT_CHILD = FIND_CHILDREN
    }

    public enum MouseButton
    {
        BTN_LEFT,
        BTN_RIGHT,
        BTN_MIDDLE
    }

    public enum BrowserType
    {
        BROWSER_DEFAULT,
        BROWSER_IE,
        BROWSER_FF,
        BROWSER_CHROME,
        BROWSER_HEADLESS_IE,
        BROWSER_INCOGNITO_IE,
        BROWSER_NEW_SESSION_IE
    }

    public enum InputMethod
    {
        SYNTHESIZE_INPUT,
        WINDOW_MESSAGES,
        API,
        // Names that the activities use.
        Default = SYNTHESIZE_INPUT,
        None = 3
    }
    public enum ScreenshotInputMethod
    {
        SYNTHESIZE_INPUT,
        WINDOW_MESSAGES,
    }

    [Flags]
    public enum ButtonFlags : int
    {
        /// <summary>
        /// Values are the Win32 mouse button message codes, not single bits, so OR-ing members
        /// gives no meaningful combination.
        /// </summary>
        Left_Down = 0x0201 //513
        ,
        Left_Up = 0x0202 //514
        ,
        Right_Down = 0x0204 //516
        ,
        Right_Up = 0x0205 //517
        ,
        Middle_Down = 0x0207 //519
        ,
        Middle_Up = 0x0208 //520
    }

    public enum InputAction
    {
        /// <summary>
        /// Values are the Win32 WM_KEYDOWN and WM_KEYUP message codes.
        /// </summary>
        Down = 0x0100,
        Up = 0x0101
    }

    public enum KeyModifier
    {
        Any = 0xFFFF, //Convention - if an element has no modifier information, its modifier is Any
        None = 0,

        /// <summary>
        /// Modifier bits are Alt 1, Ctrl 2, Shift 4 and Win 8; combined members are their OR, e.g.
        /// Win_Shift_Alt_Ctrl = 0x0F.
        /// </summary>
        Alt = 0x01, 
        Ctrl = 0x02,
        Alt_Ctrl = Alt | Ctrl,
        
        Shift = 0x04,
        Shift_Alt = Shift | Alt,
        Shift_Ctrl = Shift | Ctrl,
        Shift_Alt_Ctrl = Shift | Alt_Ctrl,

        Win = 0x08,
        Win_Alt = Win | Alt,
        Win_Ctrl = Win | Ctrl,
        Win_Alt_Ctrl = Win | Alt_Ctrl,
        Win_Shift = Win | Shift,
        Win_Shift_Alt = Win_Shift | Alt,
        Win_Shift_Ctrl = Win_Shift | Ctrl,
        Win_Shift_Alt_Ctrl = Win | Shift_Alt_Ctrl
    }

    public enum ScrapingMethod
    {
        AUTOMATIC,
        NATIVE,
        FULLTEXT,               // Optimized for speed, no color infos
        OCR,
        // Names that the activities use.
        Visible = NATIVE,
        Score = FULLTEXT,
        OCRFast = OCR
    }

    public enum BrowserName
    {
        IE,
        Firefox,
        Chrome
    }

    public enum ClickType
    {
        CLICK_SINGLE,
        CLICK_DOUBLE,
        CLICK_DOWN,
        CLICK_UP
    }

    [Flags]
    public enum OpenSessionFlags
    {
        None = 0,
        Connected = 0x1,
        PreferConsole = 0x2,
        SkipRDPRights = 0x4,
    }

    public enum SelectionType
    {
        Node,
        Region,
        Window,
        // Names that the activities use.
        UiElement = Node,
        // Names that the designers use.
        SelectElement = Node,
        SelectRegion = Region,
        SelectWindow = Window,
        // Names that the clipboard AI program's descriptor providers use (part 400).
        None,
        UIA,
        Target,
        ActiveWindow
    }

    /// <summary>What a selected element is picked for: nothing in particular, or the target of an action.</summary>
    public enum ElementPurpose
    {
        None,
        NONE = None,
        Target
    }

    public enum WaitForReady
    {
        NONE,
        INTERACTIVE,
        COMPLETE,
        // Names that the activities use.
        Interactive = INTERACTIVE
    }

    public enum OCREngine
    {
        OCR_TESSERACT,
        OCR_MODI
    }

    public enum OCREngineMode
    {
        OEM_TESSERACT_ONLY = 0,		// Low: Run Tesseract only - fastest
        OEM_TESSERACT_CUBE_COMBINED = 2, // High:  Run Tesseract and cube combined.
        OEM_DEFAULT = 3 			// Highest
    }

    public enum TagSerializationFormat
    {
        /// <summary>
        /// Values mirror SelectorSerializationFlags, so casts between the two keep their meaning;
        /// Multiline is 4096.
        /// </summary>
        Xml = SelectorSerializationFlags.Xml,
        Multiline = SelectorSerializationFlags.Multiline,
    }

    public enum ProcessingStatus
    {
        /// <summary>
        /// Explicit values; 0, the default of this enum, has no named member.
        /// </summary>
        Successful = 3,
        Failed = 2,
        // Names that the activities use.
        Postpone = 7
    }

    public enum ProcessingExceptionType
    {
        ApplicationException,
        BusinessException,
        // Names that the activities use.
        ApplicationError = ApplicationException,
        BusinessError = BusinessException
    }

    public enum QueueItemPriority
    {
        Low,
        Normal,
        High
    }

    public enum QueueItemStatus
    {
        New,
        InProgress,
        Failed,
        Successful,
        Abandoned,
        Retried,
        Deleted,
        // Names that the activities use.
        Deferred = 7
    }

    [Flags]
    public enum SendMessageTimeoutFlags : uint
    {
        /// <summary>
        /// Win32 SendMessageTimeout flags; SMTO_NORMAL is 0, so a flag test for it is always true.
        /// </summary>
        SMTO_NORMAL = 0x0,
        SMTO_BLOCK = 0x1,
        SMTO_ABORTIFHUNG = 0x2,
        SMTO_NOTIMEOUTIFNOTHUNG = 0x8,
    }

    public enum AnchorPosition
    {
        Auto,
        Left,
        Top,
        Right,
        Bottom
    }

    public enum CorrectionMode
    {
        None,
        Normal,
        Better
    }

    public enum Direction
    {
        LEFT,
        TOP,
        RIGHT,
        BOTTOM,
        RECTANGLE,
        TRANSLATE,
        // Names that the activities use.
        Left = LEFT,
        Up = TOP,
        Right = RIGHT,
        Down = BOTTOM,
        All = RECTANGLE,
        Translate = TRANSLATE
    }

    public enum FindStringMethod
    {
        /// <summary>
        /// Explicit values 1 and 3; the default 0 has no named member.
        /// </summary>
        NATIVE = 1,
        OCR = 3
    }

    public enum Position
    {
        /// <summary>
        /// Numeric order runs from TopLeft 0 to Center 4, so the default is TopLeft.
        /// </summary>
        Center = 4,
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3
    }

}
