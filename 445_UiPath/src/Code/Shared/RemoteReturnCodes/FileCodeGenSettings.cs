/*
 * Sends the RemoteReturnCodes types to RemoteReturnCodes.h with archive operators for every type;
 * GetCppIncludes returns an empty string, so the header gets no extra include lines.
 */
using UiPath.CodeGenerator.Annotations.Common;

namespace UiPath.Code.Shared.RemoteReturnCodes
{
    class FileCodeGenSettings : FileCodeGenSettingsBase
    {
        public override CppSettings Cpp => new CppSettings("Common/include/RemoteControl/RemoteReturnCodes.h")
                                             {
                                                 IncludeStatements = GetCppIncludes(),
                                                 AddArchiveOperatorForAllTypes = true
                                             };

        static string GetCppIncludes()
        {
             return "";
        }
    }
}
