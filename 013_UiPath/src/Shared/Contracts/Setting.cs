/*
 * Immutable description of one project setting: a key, a label, an optional description, a typed
 * default and a design-time flag.
 */
namespace UiPath.Shared.Contracts
{
    internal class Setting<T> : ISetting
    {
        public Setting(string key, string label, T defaultValue, string description = null, bool isDesignTime = false)
        {
            Key = key;
            Label = label;
            Description = description;
            DefaultValue = defaultValue;
            IsDesignTime = isDesignTime;
        }

        public string Key { get; }

        public string Label { get; }

        public string Description { get; }

        public T DefaultValue { get; }

        public bool IsDesignTime { get; }

        /// <summary>
        /// The untyped interface view returns the same default as an object, boxing value types.
        /// </summary>
        object ISetting.DefaultValue => DefaultValue;
    }
}
