/*
 * String constants for bindings: binding type names, a bindings version and property contract
 * keys. The values are compared as text, so spelling and case must stay exactly as written.
 */
namespace UiPath.Shared.Activities.Bindings
{
    internal static class BindingsConstants
    {
        /// <summary>
        /// Binding type names. EventTrigger, Connection and Property match
        /// ConnectionBindingsConstants letter for letter.
        /// </summary>
        public static class BindingTypes
        {
            public const string Connection = "Connection";
            public const string Property = "Property";
            public const string EventTrigger = "EventTrigger";
            public const string TimeTrigger = "TimeTrigger";
            public const string QueueTrigger = "QueueTrigger";
            public const string UIAConnection = "UIAConnection";
        }

        /// <summary>
        /// Version text that a bindings-version property can carry.
        /// </summary>
        public static class BindingsVersions
        {
            public const string V2_1 = "2.1";
        }

        /// <summary>
        /// Property keys. Name and FolderPath are camelCase while the rest are PascalCase, so each
        /// key must be used exactly as written here.
        /// </summary>
        public static class PropertyContracts
        {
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
        }
    }
}
