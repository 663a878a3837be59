/*
 * Holds the string keys used for dynamic activities: the names of reserved model parameters, the
 * keys read from a field's configuration JSON, and a lookup from activity type names to factory
 * type names. All members are compile-time constants except that lookup, which is built once when
 * the class is first used.
 */
using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow.DynamicActivities
{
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

        // The reserved parameters of a dynamic activity's model and the activity properties they set.
        public const string ParamConfiguration = Configuration;

        /// <summary>
        /// These Param and Name aliases take their values from the constants above, so changing a
        /// base value also changes its alias.
        /// </summary>
        public const string ParamUiPathActivityTypeId = UiPathActivityTypeId;

        public const string ParamConnectionId = ConnectionId;

        public const string NameArguments = Arguments;

        // Keys of the configuration JSON: the container of the fields and arguments, and the keys
        // of one field.
        public const string FieldsContainerProperty = "FieldsContainer";

        public const string PropertyFields = "Fields";

        /// <summary>
        /// This is a separate literal that only matches Arguments by value, so changing one leaves
        /// the other as it is.
        /// </summary>
        public const string PropertyArguments = "Arguments";

        public const string PropertyType = "Type";

        public const string PropertyFieldLocation = "FieldLocation";

        public const string PropertyIsJitArray = "IsJitArray";

        public const string NameType = PropertyType;

        public const string NameTypeName = "TypeName";

        public const string NameClrTypeString = "ClrTypeString";

        public const string NameIdentifier = "Identifier";

        public const string NameFieldLocation = PropertyFieldLocation;

        /// <summary>
        /// Keys are activity type full names compared with the default ordinal, case-sensitive
        /// comparer, and a name outside the two entries finds nothing.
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
