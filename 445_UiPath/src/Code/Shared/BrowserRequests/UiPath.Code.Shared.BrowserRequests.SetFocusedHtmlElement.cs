/*
 * Moves focus to an HTML element. The request has no payload and the reply only a return code.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.SetFocusedHtmlElement)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class SetFocusRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.SetFocusedHtmlElement;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        public SetFocusRequest()
            : base(BrowserNative.ENativeMessage.SetFocusedHtmlElement, MetadataFlags.None, 60_000UL)
        {
        }
    }

    internal class SetFocusResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// Starts from RequestRetCode.Fail by calling the base directly, the same starting value
        /// that IsBrowserTabActiveResponse reaches by chaining.
        /// </summary>
        public SetFocusResponse()
            : base(RequestRetCode.Fail)
        {
        }

        /// <summary>
        /// Lets the caller build a reply with any return code, for example Success.
        /// </summary>
        public SetFocusResponse(RequestRetCode retCode)
            : base(retCode)
        {
        }
    }
}

#pragma warning restore 1591
