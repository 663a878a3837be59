/*
 * Result of a JavaScript run, a return code plus the script's text output, serialized to JSON as
 * returnCode and scriptOutput. CppAdditionalClassBody adds a C++ constructor that takes only the
 * return code.
 */
using System.Text.Json.Serialization;
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RuntimeCore.UiElementRequests
{
    [CppAddArchiveSerializer]
    [CppAdditionalClassBody(@"
InjectAndRunJsElementResponse(InjectAndRunJsReturnCode in_returnCode)
    : returnCode(in_returnCode)
{}
")]
    internal class InjectAndRunJsElementResponse
    {
        [JsonPropertyName("returnCode")]
        public InjectAndRunJsReturnCode ReturnCode { get; set; }

        [JsonPropertyName("scriptOutput")]
        [TypeMapping(GenLanguage.Cpp, "std::wstring")]
        public string ScriptOutput { get; set; }=string.Empty;

        public InjectAndRunJsElementResponse(){}

        /// <summary>
        /// Leaves ScriptOutput empty, matching the C++ constructor added through
        /// CppAdditionalClassBody.
        /// </summary>
        public InjectAndRunJsElementResponse(InjectAndRunJsReturnCode returnCode)
        {
            ReturnCode = returnCode;
        }

        /// <summary>
        /// A null scriptOutput replaces the empty-string default.
        /// </summary>
        public InjectAndRunJsElementResponse(InjectAndRunJsReturnCode returnCode, string scriptOutput)
        {
            ReturnCode = returnCode;
            ScriptOutput = scriptOutput;
        }
    }
}
