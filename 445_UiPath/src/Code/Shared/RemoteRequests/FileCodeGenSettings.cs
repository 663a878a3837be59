using UiPath.CodeGenerator.Annotations.Common;

namespace UiPath.Code.Shared.RemoteRequests
{
    class FileCodeGenSettings : FileCodeGenSettingsBase
    {
        public override CppSettings Cpp => new CppSettings("Common/include/RemoteControl/RemoteRequests.h")
                                             {
                                                 IncludeStatements = GetCppIncludes(),
                                                 AddArchiveOperatorForAllTypes = true
                                             };

        static string GetCppIncludes()
        {
            return @"
#include ""Selectors/Search/PartialSearchRequest.h""
#include ""Selectors/Selector.h""
#include ""AppWindows/AppWindowsFilter.h""
#include ""Elements/UiElement.h""
#include ""RemoteControl/WndConversionInfo.h""
#include ""Capture/ScrapeOptions.h""
#include ""DataScraping/ColumnDescriptor.h""
#include ""matching_serialize.h""
#include ""Generated/UiElementRequests.h""
#include ""RemoteControl/RemoteReturnCodes.h""";
        }
    }
}
