using System.Globalization;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    /// <summary>
    /// Data retrieved from the command line arguments to the application.
    /// </summary>
    internal class CommandLineData : ICommandLineData
    {
        /// <summary>
        /// Path to a file to copy data from.
        /// </summary>
        public string CopyFromCsvPath { get; set; }

        /// <summary>
        /// Set by the "copy" option only when the path ends in ".json", compared
        /// case-insensitively.
        /// </summary>
        public string CopyFromJsonPath { get; set; }

        /// <summary>
        /// Path to a file to paste data to.
        /// </summary>
        public string PasteToCsvPath { get; set; }

        /// <summary>
        /// Set by the "paste" option only when the path ends in ".json", compared
        /// case-insensitively.
        /// </summary>
        public string PasteToJsonPath { get; set; }

        /// <summary>
        /// Callback URI received from the OIDC authority.
        /// </summary>
        public string OidcCallbackUri { get; set; }

        /// <summary>
        /// Stays false unless the "skip-tutorial" value parses as a boolean.
        /// </summary>
        public bool SkipTutorial { get; set; }

        /// <summary>
        /// Holds the raw "copy-as" value with no validation.
        /// </summary>
        public string CopyAs { get; set; }

        /// <summary>
        /// Set to true by the "background" flag, which takes no parameter.
        /// </summary>
        public bool IsBackground { get; set; }

        /// <summary>
        /// Keeps its default when the "mode" value does not name an OperationMode member, ignoring
        /// case.
        /// </summary>
        public OperationMode OperationMode { get; set; }

        /// <summary>
        /// When the app is integrated and running this is the parent process ID.
        /// </summary>
        public int IntegratedParentProcess => IntegrationConfig?.ParentProcess ?? 0;

        /// <summary>
        /// When the app is integrated and running this is the pipe name to add messages to.
        /// </summary>
        public string IntegratedInPipeName => IntegrationConfig?.InPipeName;

        /// <summary>
        /// When the app is integrated and running this is the pipe name to receive messages from.
        /// </summary>
        public string IntegratedOutPipeName => IntegrationConfig?.OutPipeName;

        /// <summary>
        /// When the app is integrated and running this is the path referenced assemblies.
        /// </summary>
        public string[] IntegratedAssemblies => IntegrationConfig?.ReferencedAssemblies ?? System.Array.Empty<string>();

        /// <summary>
        /// When the app is integrated and running this is the consumer GUID.
        /// </summary>
        public string IntegratedConsumer => IntegrationConfig?.Consumer;

        /// <summary>
        /// When the app is integrated and running this is the session identifier.
        /// </summary>
        public string IntegratedSessionId => IntegrationConfig?.SessionId;

        /// <summary>
        /// Gets or sets the language passed to the application from the command line.
        /// </summary>
        public CultureInfo UICulture { get; set; }

        /// <summary>
        /// Set to true by the "disable-ui" flag, which takes no parameter.
        /// </summary>
        public bool DisableUI { get; set; }

        /// <summary>
        /// Holds the raw "du-project-id" value with no validation.
        /// </summary>
        public string DUProjectId { get; set; }

        /// <summary>
        /// The configuration for UIA integration.
        /// </summary>
        public UIAIntegrationConfig IntegrationConfig { get; set; }
    }
}
