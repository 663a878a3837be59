/*
 * Asks whether the browser tab is active. The reply has no fields of its own and answers only
 * through its inherited return code.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.IsBrowserTabActive)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class IsBrowserTabActiveRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.IsBrowserTabActive;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        public IsBrowserTabActiveRequest()
            : base(BrowserNative.ENativeMessage.IsBrowserTabActive, MetadataFlags.None, 60_000UL)
        {
        }
    }

    internal class IsBrowserTabActiveResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// Without arguments the reply starts as RequestRetCode.Fail. System.Text.Json calls this
        /// parameterless constructor when it creates the type.
        /// </summary>
        public IsBrowserTabActiveResponse()
            : this(RequestRetCode.Fail)
        {
        }

        /// <summary>
        /// Lets the caller build a reply with any return code, for example Success.
        /// </summary>
        public IsBrowserTabActiveResponse(RequestRetCode retCode)
            : base(retCode)
        {
        }
    }
}

#pragma warning restore 1591
