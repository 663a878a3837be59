/*
 * Injects JavaScript together with an input string into a chosen execution world. The reply
 * reports whether the script raised an error and what it returned. Unlike the other requests here,
 * the timeout is a constructor argument, so neither a Timeout generator attribute nor a timeout
 * constant is declared.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.InjectAndRunJs)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    internal class InjectAndRunJsRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.InjectAndRunJs;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;

        #endregion

        //
        // Serializable members
        //
        [System.Text.Json.Serialization.JsonPropertyName("jsCode")]
        public string JavascriptCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("input")]
        public string Input { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("executionWorld")]
        public InteropDefines.InjectJsExecutionWorld ExecutionWorld { get; set; }

        /// <summary>
        /// Defaults to empty code and input in ExtensionWorld, with a timeout of 0U widened to the
        /// ulong parameter.
        /// </summary>
        public InjectAndRunJsRequest()
            : this(string.Empty, string.Empty, InteropDefines.InjectJsExecutionWorld.ExtensionWorld, 0U)
        {
        }

        /// <summary>
        /// timeoutMs goes straight to BaseRequest. jsCode and input are stored as given, with no
        /// null check.
        /// </summary>
        public InjectAndRunJsRequest(string jsCode, string input, InteropDefines.InjectJsExecutionWorld executionWorld, ulong timeoutMs)
            : base(BrowserNative.ENativeMessage.InjectAndRunJs, MetadataFlags.None, timeoutMs)
        {
            JavascriptCode = jsCode;
            Input = input;
            ExecutionWorld = executionWorld;
        }
    }

    internal class InjectAndRunJsResponse : RequestRetCodeResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("isScriptErr")]
        public int IsScriptError { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("result")]
        public string Result { get; set; } = string.Empty;

        public InjectAndRunJsResponse()
            : base()
        {
        }

        /// <summary>
        /// Builds a reply already marked RequestRetCode.Success. The script's own error state
        /// travels separately in isScriptError, so a script error can still come with a Success
        /// code.
        /// </summary>
        public InjectAndRunJsResponse(int isScriptError, string result)
            : base(RequestRetCode.Success)
        {
            IsScriptError = isScriptError;
            Result = result;
        }
    }
}

#pragma warning restore 1591
