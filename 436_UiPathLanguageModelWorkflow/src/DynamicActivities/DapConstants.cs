using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow.DynamicActivities
{
    /// <summary>
    /// Names and markers used for dynamic activities.
    /// </summary>
    internal static class DapConstants
    {
        public const string FieldArrayMarker = "[*]";

        public const string FileTypeName = "FILE";

        public const string Configuration = "Configuration";

        public const string UiPathActivityTypeId = "UiPathActivityTypeId";

        public const string ConnectionId = "ConnectionId";

        public const string Connector = "Connector";

        public const string Arguments = "Arguments";

        public const string FieldArgumentName = "Name";

        public const string FieldArgument = "Argument";

        /// <summary>
        /// Maps a dynamic activity's full type name to the full name of its factory type; lookups
        /// are exact and case-sensitive.
        /// </summary>
        public static readonly Dictionary<string, string> DapActivitiesToFactories = new Dictionary<string, string>
        {
            {
                "UiPath.IntegrationService.Activities.Runtime.Activities.ConnectorActivity",
                "UiPath.IntegrationService.Activities.Factories.ConnectorActivityFactory"
            },
            {
                "UiPath.IntegrationService.Activities.Runtime.Activities.ConnectorTriggerActivity",
                "UiPath.IntegrationService.Activities.Factories.ConnectorTriggerFactory"
            }
        };
    }
}
