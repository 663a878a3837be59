using System;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.InteropDefines
{
    /// <summary>
    /// Values are converted to native code by order, so append new purposes at the end.
    /// </summary>
    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    public enum ElementPurpose
    {
        UI_PURPOSE_DEFAULT = 0,
        UI_PURPOSE_GET_TEXT,
        UI_PURPOSE_WINDOW_ONLY,
        UI_PURPOSE_SELECT_ITEM,
        UI_PURPOSE_ACTIVEX,
        UI_PURPOSE_CHECK,
        UI_PURPOSE_CLICK,
        UI_PURPOSE_DATA_SCRAPE,
        UI_PURPOSE_WRITE_TEXT,
        UI_PURPOSE_CLICK_TRIGGER,
        UI_PURPOSE_KEY_PRESS_TRIGGER,
        UI_PURPOSE_NATIVE_TRIGGER
    }

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    public enum InjectJsExecutionWorld
    {
        ExtensionWorld,
        PageWorld
    }
    #region IE

    /// <summary>
    /// Each entry in this enum is a power-of-two value, so instead of copying 
    /// the same combination every time the alerts (or confirms, or prompts) 
    /// should be skipped, the Alerts (or Confirms, or Prompts) entries can be bitwise OR'ed with
    /// the return value.
    /// </summary>	
    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    [Flags]
    enum BrowserDialogScopeDialogTypes
    {
        Alerts = 1,
        Confirms = 2,
        Prompts = 4,
    }

    /// <summary>
    /// Possible responses to a dialog: either press [OK] or [Cancel] to close the 
    /// alert window.
    /// </summary>
    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum BrowserDialogResponse
    {
        Cancel,
        OK
    }

    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    enum BrowserDialogScopeRetCode
    {
        SetupFailure,
        CheckFailure,
        TeardownFailure,
        /// <summary>
        /// Success is not zero here, so a zero value means SetupFailure.
        /// </summary>
        Success,
        NotImplemented,
        DebuggerAttachFailed,
        TabBlockedByDialog
    }

    #endregion
}
