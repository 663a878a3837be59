/*
 * Declares small interop enums for .NET argument direction, screen directions, cursor motion,
 * click kinds, ActiveX invocation, automation action types, page readiness levels, driver
 * dependencies and browser driver requests. Except for ActiveXInvokeMethod, members take
 * consecutive values from 0 in declaration order, so inserting a member shifts every later value.
 */
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.InteropDefines
{
    #region DotNet
    enum DotNetArgumentDirection
    {
        DNAD_IN,
        DNAD_OUT,
        DNAD_IN_OUT
    }

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum Direction
    {
        UI_LEFT,
        UI_TOP,
        UI_RIGHT,
        UI_BOTTOM
    }

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum CursorMotionType
    {
        UI_CURSOR_MOTION_INSTANT,
        UI_CURSOR_MOTION_SMOOTH
    }

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum ClickType
    {
        UI_CLICK_SINGLE,
        UI_CLICK_DOUBLE,
        UI_CLICK_DOWN,
        UI_CLICK_UP,
        UI_HOVER
    }

    /// <summary>
    /// The values 1, 2 and 4 are separate bits, so they can be OR'ed, for example AIM_FUNC |
    /// AIM_PROPGET = 3, even though the enum has no [Flags] attribute.
    /// </summary>
    enum ActiveXInvokeMethod
    {
        AIM_FUNC = 0x01,
        AIM_PROPGET = 0x02,
        AIM_PROPPUT = 0x04
    }
    #endregion

    #region Actions
    [CppAddConversionFromInterop("")]
    enum ActionType
    {
        Check,
        Click,
        ExtractData,
        GetText,
        Hover,
        Highlight,
        SelectItem,
        TypeInto,
        TakeScreenshot,
        CallTransaction,
        SelectMenuItem,
        ClickToolbarButton,
        ReadStatusBar,
        ExpandTree,
        ExpandALVTree,
        ExpandALVHierarchicalTable,
        /// <summary>
        /// Check is 0 and SelectDate is 16, so the enum holds 17 action types.
        /// </summary>
        SelectDate
    }
    #endregion Actions

    #region Browsers
    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum WaitForReadyLevels
    {
        /// <summary>
        /// Levels rise in declaration order, from NONE at 0 through INTERACTIVE at 1 to COMPLETE at
        /// 2.
        /// </summary>
        UI_WFR_NONE,
        UI_WFR_INTERACTIVE,
        UI_WFR_COMPLETE
    }

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum DriverDependency
    {
        AppSignatures
    }

    [CppAddConversionFromInterop("")]
    enum UiBrowserDriverRequest
    {
        ToggleBlurEventsInTab,
        RouteEventsToMainFrame,
        ReplayEventInMainFrame,
        IsCoveredByPopup,
        GetReliableElement,
        LoadScript,
        ExecuteScript,
        DetachBrowserExtensionDebugger,
        ForceDetachBrowserExtensionDebugger
    }
    #endregion
}
