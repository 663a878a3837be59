using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace UiPath.Shared
{
    /// <summary>
    /// An enum value with the name that a designer's combo box shows for it. Equal when both match.
    /// </summary>
    public class LocalizedEnum : IEquatable<LocalizedEnum>
    {
        public string Name { get; }

        public Enum Value { get; }

        protected internal LocalizedEnum(string name, Enum value)
        {
            Name = name;
            Value = value;
        }

        public bool Equals(LocalizedEnum other) => other != null && Equals(other.Value, Value) && other.Name == Name;

        public override bool Equals(object obj) => Equals(obj as LocalizedEnum);

        public override int GetHashCode() => Value.GetHashCode();
    }

    /// <summary>
    /// The shown values of enum T: the text of a member's Description attribute, else its name.
    /// </summary>
    public class LocalizedEnum<T> : LocalizedEnum where T : struct
    {
        protected LocalizedEnum(string name, Enum value) : base(name, value) { }

        public static List<LocalizedEnum> GetLocalizedValues() =>
            GetLocalizedValues(Enum.GetValues(typeof(T)).OfType<T>());

        /// <summary>The shown values of the given members only (a designer's subset), in their order.</summary>
        public static List<LocalizedEnum> GetLocalizedValues(IEnumerable<T> values) =>
            values.Distinct().Select(GetLocalizedValue).ToList();

        /// <summary>The shown values of the members that match, in the enum's order.</summary>
        public static List<LocalizedEnum> GetLocalizedValues(Func<T, bool> predicate) =>
            GetLocalizedValues(Enum.GetValues(typeof(T)).OfType<T>().Where(predicate));

        public static LocalizedEnum GetLocalizedValue(T value)
        {
            var name = typeof(T).GetEnumName(value);
            var description = typeof(T).GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description;
            return new LocalizedEnum(description ?? name, value as Enum);
        }
    }
}
