/*
 * Groups the string constants for bindings: the version number, the names of binding types, and
 * the keys of property contracts.
 */
namespace UiPath.Shared.Activities.Bindings;

internal static class BindingsConstants
{
    public static class BindingsVersions
    {
        /// <summary>
        /// This is the only version defined, and it is kept as text to match the string-typed
        /// BindingsVersion members on the binding contracts.
        /// </summary>
        public const string V2_1 = "2.1";
    }

    public static class BindingTypes
    {
        /// <summary>
        /// Each value comes from nameof, so renaming a constant also changes the string it stands
        /// for.
        /// </summary>
        public const string Connection = nameof(Connection);

        public const string Property = nameof(Property);

        public const string EventTrigger = nameof(EventTrigger);

        public const string TimeTrigger = nameof(TimeTrigger);

        public const string QueueTrigger = nameof(QueueTrigger);

        public const string UIAConnection = nameof(UIAConnection);
    }

    public static class PropertyContracts
    {
        /// <summary>
        /// Name and FolderPath are written in lower camel case, unlike the nameof-based keys below,
        /// which match their PascalCase identifiers exactly.
        /// </summary>
        public const string Name = "name";

        public const string FolderPath = "folderPath";

        public const string Secondary = nameof(Secondary);

        public const string ConnectionName = nameof(ConnectionName);

        public const string ConnectionId = nameof(ConnectionId);

        public const string Connector = nameof(Connector);

        public const string ParentResourceKey = nameof(ParentResourceKey);

        public const string BindingsKey = nameof(BindingsKey);

        public const string UseConnectionService = nameof(UseConnectionService);

        public const string Operation = nameof(Operation);

        public const string ObjectName = nameof(ObjectName);

        public const string FilterExpression = nameof(FilterExpression);

        public const string ActivityName = nameof(ActivityName);

        public const string BindingsVersion = nameof(BindingsVersion);
    }
}
