/*
 * Groups string constants into three nested static classes: binding type names, a bindings version
 * and property contract keys. Because they are const, each value is copied into its callers at
 * compile time, so changing a string here needs those callers rebuilt.
 */
namespace UiPath.Shared.Activities.Bindings
{
    internal static class BindingsConstants
    {
        public static class BindingTypes
        {
            /// <summary>
            /// Connection, Property and EventTrigger hold the same strings that
            /// ConnectionBindingsConstants declares.
            /// </summary>
            public const string Connection = "Connection";
            public const string Property = "Property";
            public const string EventTrigger = "EventTrigger";
            public const string TimeTrigger = "TimeTrigger";
            public const string QueueTrigger = "QueueTrigger";
            public const string UIAConnection = "UIAConnection";
            public const string Agent = "Agent";
        }

        public static class BindingsVersions
        {
            /// <summary>
            /// This is the only version value declared, and the member name writes the dot as an
            /// underscore.
            /// </summary>
            public const string V2_1 = "2.1";
        }

        public static class PropertyContracts
        {
            /// <summary>
            /// Name, FolderPath and AgentId are camel-case strings while the other keys are
            /// Pascal-case, so any case-sensitive lookup must use these exact spellings.
            /// </summary>
            public const string Name = "name";
            public const string FolderPath = "folderPath";
            public const string Secondary = "Secondary";
            public const string ConnectionName = "ConnectionName";
            public const string ConnectionId = "ConnectionId";
            public const string Connector = "Connector";
            public const string ParentResourceKey = "ParentResourceKey";
            public const string BindingsKey = "BindingsKey";
            public const string UseConnectionService = "UseConnectionService";
            public const string Operation = "Operation";
            public const string ObjectName = "ObjectName";
            public const string FilterExpression = "FilterExpression";
            public const string ActivityName = "ActivityName";
            public const string BindingsVersion = "BindingsVersion";
            public const string AgentId = "agentId";
        }
    }
}
