/*
 * Declares three bit-set enums: disabled-state flags, native input options and task mining flags.
 * Each single option is one bit, and each composite member is an OR of those bits, so options are
 * combined with | and tested with &. TaskMiningFlags also names two composite masks that gather
 * related attribute requests.
 */
using System;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.InteropDefines
{
    [Flags]
    enum DisabledStateFlags
    {
        Disabled = 1,
        Readonly = 2,
        /// <summary>
        /// Disabled (1) | Readonly (2) = 3. The test (flags &amp; DisabledOrReadonly) != 0 is true
        /// if either bit is set, while HasFlag(DisabledOrReadonly) needs both bits.
        /// </summary>
        DisabledOrReadonly = Disabled | Readonly
    }

    [Flags]
    [CppAddConversionFromInterop("")]
    enum NativeInputOptions
    {
        /// <summary>
        /// None is 0 and each option is its own bit, so ParseHotkeys | Append is 5.
        /// </summary>
        None = 0,
        ParseHotkeys = 0x1,
        UseDebugger = 0x2,
        Append = 0x4
    }

    [Flags]
    [SkipValueToString("TaskMiningFlag_None")]
    [Prefix("Ui", "Idl")]
    [CppAddConversionFromInterop("Ui")]
    public enum TaskMiningFlags
    {
        /// <summary>
        /// TaskMiningFlag_None and TaskMiningFlag_GetHwndsOnly are both 0, so they are the same
        /// value, meaning that no other bit is set. HasFlag with either of them always returns
        /// true, and only equality with 0 detects this case.
        /// </summary>
        TaskMiningFlag_None = 0,
        TaskMiningFlag_GetHwndsOnly = 0,
        TaskMiningFlag_UseBrowserExtensions = (1 << 0),
        TaskMiningFlag_UseJavaExtension = (1 << 1),
        TaskMiningFlag_UseRemoteExtension = (1 << 2),
        TaskMiningFlag_GetHwndAttributes = (1 << 3),
        TaskMiningFlag_GetScreenRectangle = (1 << 4),
        TaskMiningFlag_GetPageUrl = (1 << 5),
        TaskMiningFlag_GetSelector = (1 << 6),
        TaskMiningFlag_GetSelectorIndex_Ie = (1 << 7),
        TaskMiningFlag_GetSelectorIndex_BrowserExt = (1 << 8),
        TaskMiningFlag_GetSelectorIndex_Java = (1 << 9),
        TaskMiningFlag_GetSelectorIndex_Sap = (1 << 10),
        TaskMiningFlag_GetSelectorIndex_Remote = (1 << 11),
        TaskMiningFlag_GetSubsystemSpecificAttributes_Uia = (1 << 12),
        TaskMiningFlag_GetSubsystemSpecificAttributes_Ie = (1 << 13),
        TaskMiningFlag_GetSubsystemSpecificAttributes_BrowserExt = (1 << 14),
        TaskMiningFlag_GetSubsystemSpecificAttributes_Java = (1 << 15),
        TaskMiningFlag_GetSubsystemSpecificAttributes_Sap = (1 << 16),
        TaskMiningFlag_UseUiaFallbackForBrowsers = (1 << 17),
        TaskMiningFlag_GetInterestingAncestorAttributes = (1 << 18),
        /// <summary>
        /// This mask covers bits 12 to 16: 0x1000 + 0x2000 + 0x4000 + 0x8000 + 0x10000 = 0x1F000. A
        /// non-zero AND with this mask means at least one subsystem-specific attribute flag is set.
        /// </summary>
        TaskMiningFlag_GetAnySubsystemSpecificAttribute = TaskMiningFlag_GetSubsystemSpecificAttributes_Uia
            | TaskMiningFlag_GetSubsystemSpecificAttributes_Ie
            | TaskMiningFlag_GetSubsystemSpecificAttributes_BrowserExt
            | TaskMiningFlag_GetSubsystemSpecificAttributes_Java
            | TaskMiningFlag_GetSubsystemSpecificAttributes_Sap,
        /// <summary>
        /// This mask adds bits 18, 6, 5 and 4 to 0x1F000, giving 0x5F070. A new attribute flag is
        /// covered by this mask only if it is added here.
        /// </summary>
        TaskMiningFlag_GetAnySpecificAttribute = TaskMiningFlag_GetAnySubsystemSpecificAttribute
            | TaskMiningFlag_GetInterestingAncestorAttributes
            | TaskMiningFlag_GetSelector
            | TaskMiningFlag_GetPageUrl
            | TaskMiningFlag_GetScreenRectangle
    }
}
