/*
 * Checks an element for a disabled state, a read-only state, or both, chosen by two flags. The
 * reply has nothing beyond its inherited return code.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.IsHtmlElemDisabled)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class HasDisabledStateRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.IsHtmlElemDisabled;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("checkIfDisabled")]
        public bool CheckIfDisabled { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("checkIfReadonly")]
        public bool CheckIfReadonly { get; set; }

        /// <summary>
        /// Both checks default to false, so a parameterless request asks for neither until the
        /// properties are set.
        /// </summary>
        public HasDisabledStateRequest()
            : this(false, false)
        {
        }

        /// <summary>
        /// Stores the two flags as given, while the id, flags and timeout stay fixed.
        /// </summary>
        public HasDisabledStateRequest(bool checkIfDisabled, bool checkIfReadonly)
            : base(BrowserNative.ENativeMessage.IsHtmlElemDisabled, MetadataFlags.None, 60_000UL)
        {
            CheckIfDisabled = checkIfDisabled;
            CheckIfReadonly = checkIfReadonly;
        }
    }

    /// <summary>
    /// Declares no members, so everything it returns is inherited from RequestRetCodeResponse.
    /// </summary>
    internal class HasDisabledStateResponse : RequestRetCodeResponse
    {
    }
}

#pragma warning restore 1591
