/*
 * Sets one HTML attribute, given by name and value. The reply carries only its inherited return
 * code.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.SetHtmlAttribute)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class SetAttributeRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.SetHtmlAttribute;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("attrName")]
        public string AttrName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("attrValue")]
        public string AttrValue { get; set; }

        /// <summary>
        /// Defaults to an empty name and value through the two-argument constructor.
        /// </summary>
        public SetAttributeRequest()
            : this(string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Stores the name and value as given, and empty or null strings are not rejected here.
        /// </summary>
        public SetAttributeRequest(string attrName, string attrValue)
            : base(BrowserNative.ENativeMessage.SetHtmlAttribute, MetadataFlags.None, 60_000UL)
        {
            AttrName = attrName;
            AttrValue = attrValue;
        }
    }

    /// <summary>
    /// Declares no members, so its result is whatever RequestRetCodeResponse carries.
    /// </summary>
    internal class SetAttributeResponse : RequestRetCodeResponse
    {
    }
}

#pragma warning restore 1591
