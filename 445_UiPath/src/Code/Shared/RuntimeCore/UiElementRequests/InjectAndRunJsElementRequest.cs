/*
 * Parameters for running JavaScript on an element, serialized to JSON under camelCase names and
 * given a C++ archive serializer. The two strings become std::wstring in C++.
 */
using UiPath.Code.Shared.InteropDefines;
using System.Text.Json.Serialization;
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RuntimeCore.UiElementRequests
{
    [CppAddArchiveSerializer]
    internal class InjectAndRunJsElementRequest
    {
        [JsonPropertyName("codeOrPath")]
        [TypeMapping(GenLanguage.Cpp, "std::wstring")]
        public string CodeOrPath { get; set; }=string.Empty;

        [JsonPropertyName("inputText")]
        [TypeMapping(GenLanguage.Cpp, "std::wstring")]
        public string InputText { get; set; }=string.Empty;

        [JsonPropertyName("world")]
        public InjectJsExecutionWorld World { get; set; }

        [JsonPropertyName("timeoutMs")]
        public uint TimeoutMs { get; set; }

        /// <summary>
        /// Leaves both strings empty and World and TimeoutMs at their defaults, and gives
        /// System.Text.Json a public parameterless constructor.
        /// </summary>
        public InjectAndRunJsElementRequest() {}

        /// <summary>
        /// Assigns the arguments unchanged, so a null codeOrPath or inputText replaces the
        /// empty-string default.
        /// </summary>
        public InjectAndRunJsElementRequest(string codeOrPath, string inputText, InjectJsExecutionWorld world, uint timeoutMs)
        {
            CodeOrPath = codeOrPath;
            InputText = inputText;
            World = world;
            TimeoutMs = timeoutMs;
        }
    }
}
