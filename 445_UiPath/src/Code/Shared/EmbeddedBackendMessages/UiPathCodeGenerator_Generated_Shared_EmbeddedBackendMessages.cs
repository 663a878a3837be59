using UiPath.CodeGenerator.Annotations.Common;

namespace UiPath.Code.Shared.EmbeddedBackendMessages
{
    internal class FileCodeGenSettings : FileCodeGenSettingsBase
    {
        public override CppSettings Cpp => new CppSettings(@"Common/include/Generated/EmbeddedBackendMessages.h")
        {
            IncludeStatements = @"#include ""Generated/EmbeddedBackendEvent.h""
#include ""Generated/MonitoringEvents.h""",
            ExtraNamespaceCode = @"static constexpr char EventMarker[] = ""UIPATH-CONSOLE-INTERCEPTOR-HANDSHAKE-{99C6E0F5-144C-41B1-A9E9-0C9ED4F3795F}"";
static constexpr char MessagePrefix[] = ""%c"";
static constexpr char MessageSuffix[] = "" font-size: 0"";"
        };
        public override TypeScriptSettings TypeScript => new TypeScriptSettings(@"UiPath/UiPathChrome/BrowserDriver/Source/Content/EmbeddedBrowser/NativeMonitoring/EmbeddedBackendMessages.ts")
        {
            ImportStatements = @"import { MonitoringEvents } from ""Common/MonitoringEvents"";
import { EmbeddedBackendEvent } from ""./EmbeddedBackendEvent"";",
        };
        public override TypeScriptOldSettings TypeScriptOld => new TypeScriptOldSettings(@"UiPath/UiPathChrome/BrowserDriver_Old/Source/EmbeddedBackendMessages.ts");
    }

    internal class MessageConstants
    {
        public const string EventMarker = "UIPATH-CONSOLE-INTERCEPTOR-HANDSHAKE-{99C6E0F5-144C-41B1-A9E9-0C9ED4F3795F}";
        public const string MessagePrefix = "%c";
        public const string MessageSuffix = " font-size: 0";
    }
}
