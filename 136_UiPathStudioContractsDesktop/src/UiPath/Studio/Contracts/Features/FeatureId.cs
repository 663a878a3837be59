using System;

namespace UiPath.Studio.Contracts.Features
{
    /// <summary>
    /// Names a feature of the application whose availability is registered and checked; ids with
    /// the same name are equal.
    /// </summary>
    public sealed class FeatureId : IEquatable<FeatureId>
    {
        public FeatureId(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Equals(FeatureId other) => other != null && string.Equals(Name, other.Name, StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as FeatureId);

        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        public override string ToString() => Name;
    }
}
