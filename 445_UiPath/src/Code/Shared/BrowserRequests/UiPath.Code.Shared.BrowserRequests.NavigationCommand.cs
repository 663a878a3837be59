/*
 * Sends a navigation command string, optionally activating the window. The reply carries only its
 * inherited return code.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.NavigationCommand)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class NavigationCmdRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.NavigationCommand;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("command")]
        public string Command { get; set; }

        /// <summary>
        /// Both constructors overwrite the true initializer. The parameterless one passes false, so
        /// new NavigationCmdRequest() sends activateWindow as false.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("activateWindow")]
        public bool ActivateWindow { get; set; } = true;

        public NavigationCmdRequest()
            : this(string.Empty, false)
        {
        }

        /// <summary>
        /// Stores the command as given, and nothing here limits which strings are accepted.
        /// </summary>
        public NavigationCmdRequest(string command, bool activateWindow)
            : base(BrowserNative.ENativeMessage.NavigationCommand, MetadataFlags.None, 60_000UL)
        {
            Command = command;
            ActivateWindow = activateWindow;
        }
    }

    internal class NavigationCmdResponse : RequestRetCodeResponse
    {
    }
}

#pragma warning restore 1591
