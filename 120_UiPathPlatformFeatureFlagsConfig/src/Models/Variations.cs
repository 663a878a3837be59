/*
 * Defines the typed variations a flag can serve, each with a value, an integer weight and an
 * optional name. The generic base compares weight, name ignoring case, and value through
 * GenericValueEquals, which subclasses may override for their value type. The string variation
 * compares values case-sensitively. The JSON variation compares tokens deeply and hashes them by
 * content, so separately parsed JSON objects and arrays compare by their content.
 */
using System;
using Newtonsoft.Json.Linq;

namespace UiPath.Platform.FeatureFlags.ConfigMap.Models
{
    public abstract class Variation<T> : IEquatable<Variation<T>>
    {
        public T? value { get; set; }
        public int weight { get; set; }

        public string? name { get; set; }
        
        public virtual bool Equals(Variation<T>? other)
        {
            if (other == null)
            {
                return false;
            }
            return weight == other.weight &&
                   string.Equals(name, other.name, StringComparison.InvariantCultureIgnoreCase) &&
                   GenericValueEquals(other.value);
        }

        public override bool Equals(object? obj)
        {
            // The runtime types must match exactly, so an instance of a different subclass is
            // never equal.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((Variation<T>)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(value, weight, name);
        }

        /// <summary>
        /// Two nulls are equal, one null is not, and otherwise the value's own Equals decides. For
        /// bool and int, T? is the plain value type, so the null branches never apply.
        /// </summary>
        protected virtual bool GenericValueEquals(T? other)
        {
            if (value == null)
            {
                return other == null;
            }
            if (other == null)
            {
                return false;
            }
            return value.Equals(other);
        }
    }

    public class BoolVariation : Variation<bool>
    {
    }
    
    public class StringVariation : Variation<string>
    {
        protected override bool GenericValueEquals(string? other)
        {
            if (value == null)
            {
                return other == null;
            }
            if (other == null)
            {
                return false;
            }

            // Case-sensitive with invariant culture: the values "On" and "on" differ, although the
            // name comparison ignores case.
            return value.Equals(other, StringComparison.InvariantCulture);
        }
    }

    public class IntVariation : Variation<int>
    {
    }

    public class JsonVariation : Variation<JToken>
    {
        public override int GetHashCode()
        {
            // Hashes the token by content through JToken.EqualityComparer, in line with DeepEquals
            // in Equals. A null value hashes as 0.
            return HashCode.Combine(value == null ? 0 : JToken.EqualityComparer.GetHashCode(value), weight, name);
        }

        public override bool Equals(object? obj)
        {
            // Runs the base exact-type check, which then dispatches to the typed override below.
            return base.Equals(obj);
        }

        public override bool Equals(Variation<JToken>? other)
        {
            if (other == null)
            {
                return false;
            }
            return weight == other.weight &&
                   string.Equals(name, other.name, StringComparison.InvariantCultureIgnoreCase) &&
                   JToken.DeepEquals(value, other.value);
        }
    }
}
