/*
 * Supplies output paths for code generated from this namespace: a C++ header plus TypeScript files
 * for both the BrowserDriver and BrowserDriver_Old trees.
 */
using UiPath.CodeGenerator.Annotations.Common;

namespace UiPath.Code.Shared.EmbeddedBackendEvent
{
    internal class FileCodeGenSettings : FileCodeGenSettingsBase
    {
        /// <summary>
        /// Each getter builds a new settings object on every read.
        /// </summary>
        public override CppSettings Cpp => new CppSettings(@"Common/include/Generated/EmbeddedBackendEvent.h");
        public override TypeScriptSettings TypeScript => new TypeScriptSettings(@"UiPath/UiPathChrome/BrowserDriver/Source/Content/EmbeddedBrowser/NativeMonitoring/EmbeddedBackendEvent.ts");
        public override TypeScriptOldSettings TypeScriptOld => new TypeScriptOldSettings(@"UiPath/UiPathChrome/BrowserDriver_Old/Source/EmbeddedBackendEvent.ts");
    }
}
