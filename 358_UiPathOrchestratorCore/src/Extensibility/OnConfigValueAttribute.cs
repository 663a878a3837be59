using System;

namespace UiPath.Orchestrator.Core.Extensibility
{
    /// <summary>
    /// Marks a plug-in module that the host loads only when the configuration's setting
    /// <see cref="Key"/> (or <see cref="DefaultValue"/> when it is not set) equals
    /// <see cref="Value"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OnConfigValueAttribute : Attribute
    {
        public OnConfigValueAttribute(string key, string value, string defaultValue)
        {
            Key = key;
            Value = value;
            DefaultValue = defaultValue;
        }

        public string Key { get; }

        public string Value { get; }

        public string DefaultValue { get; }
    }
}
