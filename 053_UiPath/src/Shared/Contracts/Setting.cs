/*
 * An immutable typed setting. The explicit ISetting.DefaultValue returns the same value as object,
 * boxing value types.
 */
namespace UiPath.Shared.Contracts
{
    internal class Setting<T> : ISetting
    {
        public Setting(string key, string label, T defaultValue)
        {
            Key = key;
            Label = label;
            DefaultValue = defaultValue;
        }

        public string Key { get; }

        public string Label { get; }

        public T DefaultValue { get; }

        object ISetting.DefaultValue => DefaultValue;
    }
}
