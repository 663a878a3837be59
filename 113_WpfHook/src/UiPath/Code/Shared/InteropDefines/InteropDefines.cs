/*
 * Defines named integer codes for UI actions, element search, selection, OCR, logging, sessions
 * and browser handling. Two kinds appear: enums whose members are single bits (1, 2, 4, ...) meant
 * to be OR'd together, and enums of plain sequential codes where each value stands alone. None
 * carries the Flags attribute, so a combined value that matches no member prints as a number
 * rather than as joined names. A stored or exchanged value holds the number, not the name, so
 * renumbering a member changes what existing values mean.
 */
namespace UiPath.Code.Shared.InteropDefines {
	internal enum ActionType {
		Check = 0,
		Click = 1,
		ExtractData = 2,
		GetText = 3,
		Hover = 4,
		Highlight = 5,
		SelectItem = 6,
		TypeInto = 7,
		TakeScreenshot = 8,
		CallTransaction = 9,
		SelectMenuItem = 10,
		ClickToolbarButton = 11,
		ReadStatusBar = 12,
		ExpandTree = 13,
		ExpandALVTree = 14,
		ExpandALVHierarchicalTable = 15,
		SelectDate = 16,
	}

	/// <summary>
	/// The values are distinct bits, so they combine, e.g. AIM_FUNC | AIM_PROPGET = 3.
	/// </summary>
	internal enum ActiveXInvokeMethod {
		AIM_FUNC = 1,
		AIM_PROPGET = 2,
		AIM_PROPPUT = 4,
	}

	/// <summary>
	/// Each member but EmptyAncestryFlags is one bit from 1 to 8192; callers combine them, e.g.
	/// GetAllAncestors | GetSiblings = 5, and test one with (flags &amp; GetSiblings) != 0.
	/// </summary>
	internal enum AncestryInfoFlags {
		EmptyAncestryFlags = 0,
		GetAllAncestors = 1,
		GetAllAttributes = 2,
		GetSiblings = 4,
		GetSelectorIndex = 8,
		IsRemoteDesktopElement = 16,
		IsCitrixAppWindowedModeElement = 32,
		AllowTopHtml = 64,
		UseOnlyAA = 128,
		UseDomAriaMethods = 256,
		GetTopLevelSiblings = 512,
		EnsureUniqueMatchSelectorIndex = 1024,
		UseChromiumTweaks = 2048,
		GetLiveAttributeValuesForConstraints = 4096,
		SkipDefaultSelectorPolicy = 8192,
	}

	/// <summary>
	/// Bit values: Alerts | Prompts = 5 selects those two kinds and leaves out Confirms.
	/// </summary>
	internal enum BrowserDialogScopeDialogTypes {
		Alerts = 1,
		Confirms = 2,
		Prompts = 4,
	}

	/// <summary>
	/// Cancel is 0, so an unset or default response reads as Cancel.
	/// </summary>
	internal enum BrowserDialogResponse {
		Cancel = 0,
		OK = 1,
	}

	/// <summary>
	/// Success is 3 rather than 0, so a zero or default value reads as SetupFailure; test for
	/// Success explicitly instead of against zero.
	/// </summary>
	internal enum BrowserDialogScopeRetCode {
		SetupFailure = 0,
		CheckFailure = 1,
		TeardownFailure = 2,
		Success = 3,
		NotImplemented = 4,
		DebuggerAttachFailed = 5,
		TabBlockedByDialog = 6,
	}

	internal enum Direction {
		UI_LEFT = 0,
		UI_TOP = 1,
		UI_RIGHT = 2,
		UI_BOTTOM = 3,
	}

	/// <summary>
	/// DisabledOrReadonly equals Disabled | Readonly, so (flags &amp; DisabledOrReadonly) != 0
	/// catches either state.
	/// </summary>
	internal enum DisabledStateFlags {
		Disabled = 1,
		Readonly = 2,
		DisabledOrReadonly = 3,
	}

	/// <summary>
	/// The only member is 1, so default(DomStrategy), which is 0, has no name.
	/// </summary>
	internal enum DomStrategy
    {
		UiAutomation = 1,
	}

	internal enum DotNetArgumentDirection {
		DNAD_IN = 0,
		DNAD_OUT = 1,
		DNAD_IN_OUT = 2,
	}

	internal enum DriverDependency {
		AppSignatures = 0,
	}

	internal enum ElementPurpose {
		UI_PURPOSE_DEFAULT = 0,
		UI_PURPOSE_GET_TEXT = 1,
		UI_PURPOSE_WINDOW_ONLY = 2,
		UI_PURPOSE_SELECT_ITEM = 3,
		UI_PURPOSE_ACTIVEX = 4,
		UI_PURPOSE_CHECK = 5,
		UI_PURPOSE_CLICK = 6,
		UI_PURPOSE_DATA_SCRAPE = 7,
		UI_PURPOSE_WRITE_TEXT = 8,
		UI_PURPOSE_CLICK_TRIGGER = 9,
		UI_PURPOSE_KEY_PRESS_TRIGGER = 10,
		UI_PURPOSE_NATIVE_TRIGGER = 11,
	}

	internal enum EventMode {
		UI_EVENT_FORWARD = 0,
		UI_EVENT_BLOCK = 1,
	}

	internal enum EventType {
		UI_EVENT_ASYNCHRONOUS = 0,
		UI_EVENT_SYNCHRONOUS = 1,
	}

	internal enum FindScope {
		/// <summary>
		/// UI_FIND_SCOPE_FIRST and UI_FIND_SCOPE_LAST alias 0 and 5 and bound the range of scopes;
		/// a member added after UI_FIND_PROCESS_GROUP stays outside that range unless LAST is moved
		/// to it.
		/// </summary>
		UI_FIND_SCOPE_FIRST = UI_FIND_CHILDREN,
		UI_FIND_CHILDREN = 0,
		UI_FIND_DESCENDANTS = 1,
		UI_FIND_TOP_LEVELS = 2,
		UI_FIND_PROCESS = 3,
		UI_FIND_THREAD = 4,
		UI_FIND_PROCESS_GROUP = 5,
		UI_FIND_SCOPE_LAST = UI_FIND_PROCESS_GROUP,
	}

	/// <summary>
	/// UI_HIGHLIGHT_NODE_AND_CLIPPING = 3 is NODE | CLIPPING, while PREFER_CLIPPING takes its own
	/// bit, 4.
	/// </summary>
	internal enum HighlightMode {
		UI_HIGHLIGHT_NODE = 1,
		UI_HIGHLIGHT_CLIPPING = 2,
		UI_HIGHLIGHT_NODE_AND_CLIPPING = 3,
		UI_HIGHLIGHT_PREFER_CLIPPING = 4,
	}

	internal enum InjectJsExecutionWorld {
		ExtensionWorld = 0,
		PageWorld = 1,
	}

	internal enum Licence {
		UI_LICENCE_NONE = 0,
		UI_LICENCE_PERPETUAL = 1,
		UI_LICENCE_SUBSCRIPTION = 2,
		UI_LICENCE_EXPIRE_DATE = 3,
	}

	/// <summary>
	/// Values rise with severity, so a threshold compares numerically, e.g. level &gt;=
	/// UI_LOG_WARNING keeps 2, 3 and 4.
	/// </summary>
	internal enum LogLevel {
		UI_LOG_VERBOSE = 0,
		UI_LOG_INFO = 1,
		UI_LOG_WARNING = 2,
		UI_LOG_ERROR = 3,
		UI_LOG_FATAL = 4,
	}

	internal enum NativeInputOptions {
		None = 0,
		ParseHotkeys = 1,
		UseDebugger = 2,
		Append = 4,
	}

	internal enum OCRCorrectionMode {
		UI_OCM_NONE = 0,
		UI_OCM_STANDARD = 1,
		UI_OCM_ADVANCED = 2,
	}

	internal enum OCREngine {
		UI_OCR_TESSERACT = 0,
		UI_OCR_MODI = 1,
	}

	internal enum OCREngineMode {
		UI_OEM_TESSERACT_ONLY = 0,
		UI_OEM_CUBE_ONLY = 1,
		UI_OEM_TESSERACT_CUBE_COMBINED = 2,
		UI_OEM_DEFAULT = 3,
	}

	internal enum OpenSessionFlags {
		UI_OSF_CONNECTED = 1,
		UI_OSF_PREFER_CONSOLE = 2,
		UI_OSF_SKIP_RD_RIGHTS = 4,
	}

	internal enum OptionKey {
		TS_CONNECT_PREFERRED_WIDTH = 1,
		TS_CONNECT_PREFERRED_HEIGHT = 2,
		TS_CONNECT_PREFERRED_DEPTH = 3,
		TS_CONNECT_FONT_SMOOTHING = 4,
	}

	internal enum RelativeTo {
		UI_REL_TO_TOPLEFT = 0,
		UI_REL_TO_TOPRIGHT = 1,
		UI_REL_TO_BOTTOM_LEFT = 2,
		UI_REL_TO_BOTTOM_RIGHT = 3,
		UI_REL_TO_CENTER = 4,
	}

	internal enum ScrollType {
		Line = 0,
		Page = 1,
		Complete = 2,
		Percentage = 3,
		IntoView = 4,
    }

	/// <summary>
	/// Zero is success; every nonzero code names a reason the search did not succeed.
	/// </summary>
	internal enum SearchResultCode {
		UI_SEARCH_SUCCESS = 0,
		UI_SEARCH_INVALID_PARAMS = 1,
		UI_SEARCH_CANNOT_ACCESS_TARGET_APP = 2,
		UI_SEARCH_START_ELEMENT_HAS_BECOME_INVALID = 3,
		UI_SEARCH_CANCELED = 4,
		UI_SEARCH_ELEMENT_NOT_FOUND = 5,
	}

	internal enum SelectionFlags {
		UiSelectionNone = 0,
		UiSelectionAllowAltTab = 1,
		UiSelectionAllowCtrlTab = 2,
	}

	internal enum SelectionMode {
		UI_LIVE = 0,
		UI_FROZEN = 1,
	}

	internal enum SelectionType {
		UI_SELECT_NODE = 0,
		UI_SELECT_REGION = 1,
		UI_SELECT_WINDOW = 2,
	}

	/// <summary>
	/// XML is bit 1 and MULTILINE bit 4096, so asking for both gives 4097.
	/// </summary>
	internal enum SelectorSerializationFlags {
		UI_SELECTOR_SERIALIZATION_XML = 1,
		UI_SELECTOR_SERIALIZATION_MULTILINE = 4096,
	}

	internal enum SelectorStrategy {
		USS_DEFAULT = 0,
		USS_AA_ONLY = 1,
		USS_WND_ONLY = 2,
		USS_UIA_ONLY = 3,
		USS_AUTO = 4,
		/// <summary>
		/// USS_LAST_VALUE sits one past USS_AUTO, so the strategies 0 through 4 all lie below it.
		/// </summary>
		USS_LAST_VALUE = 5,
	}

	internal enum SimulateEventType {
		UI_EVENT = 0,
		UI_MOUSE_EVENT = 1,
		UI_KEYBOARD_EVENT = 2,
	}

	internal enum StartApplicationFlags
	{
		START_APPLICATION_NO_FLAGS = 0,
		START_APPLICATION_PRESERVE_ARGUMENTS = 1,
	}

	internal enum TaskMiningFlags {
		TaskMiningFlag_None = 0,
		/// <summary>
		/// TaskMiningFlag_None and TaskMiningFlag_GetHwndsOnly share the value 0; Enum.ToString and
		/// parsing cannot tell them apart, so compare by value.
		/// </summary>
		TaskMiningFlag_GetHwndsOnly = 0,
		TaskMiningFlag_UseBrowserExtensions = 1,
		TaskMiningFlag_UseJavaExtension = 2,
		TaskMiningFlag_UseRemoteExtension = 4,
		TaskMiningFlag_GetHwndAttributes = 8,
		TaskMiningFlag_GetScreenRectangle = 16,
		TaskMiningFlag_GetPageUrl = 32,
		TaskMiningFlag_GetSelector = 64,
		TaskMiningFlag_GetSelectorIndex_Ie = 128,
		TaskMiningFlag_GetSelectorIndex_BrowserExt = 256,
		TaskMiningFlag_GetSelectorIndex_Java = 512,
		TaskMiningFlag_GetSelectorIndex_Sap = 1024,
		TaskMiningFlag_GetSelectorIndex_Remote = 2048,
		TaskMiningFlag_GetSubsystemSpecificAttributes_Uia = 4096,
		TaskMiningFlag_GetSubsystemSpecificAttributes_Ie = 8192,
		TaskMiningFlag_GetSubsystemSpecificAttributes_BrowserExt = 16384,
		TaskMiningFlag_GetSubsystemSpecificAttributes_Java = 32768,
		TaskMiningFlag_GetSubsystemSpecificAttributes_Sap = 65536,
		/// <summary>
		/// Union of the five subsystem bits 4096 through 65536, i.e. 126976;
		/// UseUiaFallbackForBrowsers (131072) is not part of it.
		/// </summary>
		TaskMiningFlag_GetAnySubsystemSpecificAttribute = TaskMiningFlag_GetSubsystemSpecificAttributes_Uia | TaskMiningFlag_GetSubsystemSpecificAttributes_Ie | TaskMiningFlag_GetSubsystemSpecificAttributes_BrowserExt | TaskMiningFlag_GetSubsystemSpecificAttributes_Java | TaskMiningFlag_GetSubsystemSpecificAttributes_Sap,
		TaskMiningFlag_UseUiaFallbackForBrowsers = 131072,
		TaskMiningFlag_GetInterestingAncestorAttributes = 262144,
		/// <summary>
		/// Union of 16, 32, 64, 126976 and 262144, i.e. 389232; a nonzero (flags &amp; this) means
		/// at least one of these bits is set, while bits 1 to 2048, including GetHwndAttributes (8)
		/// and the GetSelectorIndex bits, stay outside it.
		/// </summary>
		TaskMiningFlag_GetAnySpecificAttribute = TaskMiningFlag_GetScreenRectangle | TaskMiningFlag_GetPageUrl | TaskMiningFlag_GetSelector | TaskMiningFlag_GetAnySubsystemSpecificAttribute | TaskMiningFlag_GetInterestingAncestorAttributes,
	}

	internal enum TriggerMode {
		UiTriggerDown = 1,
		UiTriggerUp = 2,
	}

	internal enum UiBrowserDriverRequest {
		ToggleBlurEventsInTab = 0,
		RouteEventsToMainFrame = 1,
		ReplayEventInMainFrame = 2,
		IsCoveredByPopup = 3,
		GetReliableElement = 4,
		LoadScript = 5,
		ExecuteScript = 6,
		DetachBrowserExtensionDebugger = 7,
		ForceDetachBrowserExtensionDebugger = 8,
	}

	internal enum WaitForReadyLevels {
		UI_WFR_NONE = 0,
		UI_WFR_INTERACTIVE = 1,
		UI_WFR_COMPLETE = 2,
	}
}
