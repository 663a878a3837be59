/*
 * Holds only the request for selector attribute names. It has no payload and no response type
 * beside it, and it uses no metadata flags and the usual 60_000 timeout.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.GetSelectorAttributeNames)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class GetSelectorAttributeNamesRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.GetSelectorAttributeNames;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        /// <summary>
        /// Takes no arguments, so everything it sends comes from the fixed values passed to
        /// BaseRequest.
        /// </summary>
        public GetSelectorAttributeNamesRequest()
            : base(BrowserNative.ENativeMessage.GetSelectorAttributeNames, MetadataFlags.None, 60_000UL)
        {
        }
    }
}

#pragma warning restore 1591
