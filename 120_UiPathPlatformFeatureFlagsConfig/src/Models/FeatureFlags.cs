/*
 * Models a feature flag as read from JSON. A shared base holds the key, kind, on switch, tags,
 * default variation names and targeting rules. One subclass per value kind sets kind in its
 * constructor and holds typed variations. Rules hold clauses, and each clause names an attribute,
 * an operator string, a negation switch and string values. Equality is by content: strings compare
 * ignoring case with invariant culture, and arrays go through ArrayComparer as unordered
 * collections. Each subclass runs the base check and then compares its own variations.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Platform.FeatureFlags.ConfigMap.Helpers;

namespace UiPath.Platform.FeatureFlags.ConfigMap.Models
{
    /// <summary>
    /// These strings match the names that Operator registers, and GetOpByName looks them up
    /// ignoring case.
    /// </summary>
    public class OperatorNames
    {
        public const string Equal = "equal";
        public const string LessThan = "lessThan";
        public const string LessThanEqual = "lessThanOrEqual";
        public const string GreaterThan = "greaterThan";
        public const string GreaterThanEqual = "greaterThanOrEqual";
        public const string Between = "between";
        public const string In = "in";
        public const string EndsWith = "endsWith";
        public const string StartsWith = "startsWith";
        public const string SemVerEqual = "semVerEqual";
        public const string SemVerLessThan = "semVerLessThan";
        public const string SemVerLessThanEqual = "semVerLessThanOrEqual";
        public const string SemVerGreaterThan = "semVerGreaterThan";
        public const string SemVerGreaterThanEqual = "semVerGreaterThanOrEqual";
    }

    public class UiPathStringFeatureFlag : UiPathFeatureFlagBase
    {
        public StringVariation[] variations { get; set; } = Array.Empty<StringVariation>();

        /// <summary>
        /// The constructor sets kind for flags built in code. During deserialization a kind
        /// property in the JSON is assigned after the constructor runs, so the JSON value is the
        /// one kept.
        /// </summary>
        public UiPathStringFeatureFlag()
        {
            kind = UiPathFeatureFlagKind.String;
        }

        public override int GetHashCode()
        {
            // Only the base key feeds the hash. Variations affect Equals but not GetHashCode.
            return base.GetHashCode();
        }

        public override bool Equals(UiPathFeatureFlagBase? other)
        {
            // The type test comes first, so null or a flag of another kind is never equal, even
            // with the same key.
            if (other is not UiPathStringFeatureFlag otherFlag)
            {
                return false;
            }

            // base.Equals checks the shared fields. The variations then compare by value, in any
            // order, through Variation equality.
            return base.Equals(other) && ArrayComparer.AreArraysEqualByValue(variations, otherFlag.variations);
        }
    }

    public class UiPathIntFeatureFlag : UiPathFeatureFlagBase
    {
        public IntVariation[] variations { get; set; } = Array.Empty<IntVariation>();

        public UiPathIntFeatureFlag()
        {
            // Same pattern as the string flag, with integer variations.
            kind = UiPathFeatureFlagKind.Int;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(UiPathFeatureFlagBase? other)
        {
            if (other is not UiPathIntFeatureFlag otherFlag)
            {
                return false;
            }

            // Integer variations compare by weight, name ignoring case, and value.
            return base.Equals(other) && ArrayComparer.AreArraysEqualByValue(variations, otherFlag.variations);
        }
    }

    public class UiPathBoolFeatureFlag : UiPathFeatureFlagBase
    {
        public BoolVariation[] variations { get; set; } = Array.Empty<BoolVariation>();

        public UiPathBoolFeatureFlag()
        {
            // Same pattern, with boolean variations.
            kind = UiPathFeatureFlagKind.Bool;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(UiPathFeatureFlagBase? other)
        {
            if (other is not UiPathBoolFeatureFlag otherFlag)
            {
                return false;
            }

            return base.Equals(other) && ArrayComparer.AreArraysEqualByValue(variations, otherFlag.variations);
        }
    }

    public class UiPathJsonFeatureFlag : UiPathFeatureFlagBase
    {
        public JsonVariation[] variations { get; set; } = Array.Empty<JsonVariation>();

        public UiPathJsonFeatureFlag()
        {
            // Same pattern, with variations that hold JSON tokens.
            kind = UiPathFeatureFlagKind.Json;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(UiPathFeatureFlagBase? other)
        {
            if (other is not UiPathJsonFeatureFlag otherFlag)
            {
                return false;
            }

            // JsonVariation equality compares its tokens deeply, so separately parsed but
            // identical JSON values match.
            return base.Equals(other) && ArrayComparer.AreArraysEqualByValue(variations, otherFlag.variations);
        }
    }

    /// <summary>
    /// Holds the fields shared by all flag kinds and their equality. The typed Equals is virtual,
    /// so a subclass adds its variation check on top of this one.
    /// </summary>
    public class UiPathFeatureFlagBase : IEquatable<UiPathFeatureFlagBase>
    {
        public string? version { get; set; }
        /// <summary>
        /// With JsonRequired, deserialization throws if key is missing or null. GetHashCode calls
        /// key.GetHashCode directly.
        /// </summary>
        [JsonRequired]
        public string key { get; set; }
        public UiPathFeatureFlagKind kind { get; set; }
        public string? name { get; set; }
        public bool on { get; set; }
        /// <summary>
        /// temporary is not part of Equals, so two flags that differ only here compare equal.
        /// </summary>
        public bool temporary { get; set; }
        public string[]? tags { get; set; }
        /// <summary>
        /// Starts as an empty Defaults, but JSON with an explicit null can still set it to null.
        /// Equals handles that case.
        /// </summary>
        public Defaults defaults { get; set; } = new();
        public Rule[]? rules { get; set; }

        public override int GetHashCode()
        {
            // The hash is case-sensitive, while Equals compares key ignoring case.
            return key.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            // Routes object equality to the virtual typed Equals, so a subclass instance uses its
            // override and also compares variations.
            return obj is UiPathFeatureFlagBase other && Equals(other);
        }

        public virtual bool Equals(UiPathFeatureFlagBase? other)
        {
            if (other == null)
            {
                return false;
            }
            
            // Example: flags that differ only in key case ("Beta" against "beta") or in tag order
            // compare equal. Defaults match when both are null or when Defaults.Equals agrees.
            // Rules compare as unordered collections.
            return
                string.Equals(version, other.version, StringComparison.InvariantCultureIgnoreCase) && 
                string.Equals(key, other.key, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(name, other.name, StringComparison.InvariantCultureIgnoreCase) && 
                kind == other.kind &&
                on == other.on && 
                ArrayComparer.AreArraysEqualByValue(tags, other.tags) && 
                (defaults == null && other.defaults == null || (defaults?.Equals(other.defaults) ?? false)) && 
                ArrayComparer.AreArraysEqualByValue(rules, other.rules);
        }
    }

    /// <summary>
    /// A pair of variation names compared ignoring case.
    /// </summary>
    public class Defaults : IEquatable<Defaults>
    {
        public string? onVariation { get; set; }

        public string? offVariation { get; set; }

        public bool Equals(Defaults? other)
        {
            if (other == null)
            {
                return false;
            }

            return string.Equals(onVariation, other.onVariation, StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(offVariation, other.offVariation, StringComparison.InvariantCultureIgnoreCase);
        }
        
        public override bool Equals(object? obj)
        {
            // The runtime types must match exactly, so an instance of a derived type never equals
            // a plain Defaults.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((Defaults)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(onVariation, offVariation);
        }
    }

    /// <summary>
    /// The hash uses variation only, ignoring case, so rules that are equal hash the same.
    /// </summary>
    public class Rule : IEquatable<Rule>
    {
        public string? variation { get; set; }
        /// <summary>
        /// Clauses compare by Clause equality, in any order.
        /// </summary>
        public Clause[] clauses { get; set; } = Array.Empty<Clause>();
        
        public bool Equals(Rule? other)
        {
            if (other == null)
            {
                return false;
            }

            return string.Equals(variation, other.variation, StringComparison.InvariantCultureIgnoreCase) &&
                   ArrayComparer.AreArraysEqualByValue(clauses, other.clauses);
        }
        
        public override bool Equals(object? obj)
        {
            // Same exact-type rule as Defaults before the typed comparison.
            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((Rule)obj);
        }

        public override int GetHashCode()
        {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(variation ?? string.Empty);
        }
    }

    public class Clause : IEquatable<Clause>
    {
        /// <summary>
        /// attribute and op start empty rather than null. The hash still guards against null, since
        /// JSON can assign null.
        /// </summary>
        public string attribute { get; set; } = string.Empty;
        public bool negate { get; set; }
        public string op { get; set; } = string.Empty;
        public string[] values { get; set; } = Array.Empty<string>();

        public bool Equals(Clause? other)
        {
            if (other == null)
            {
                return false;
            }
            
            // Values compare ignoring both case and order, so ["A", "b"] equals ["B", "a"].
            return string.Equals(attribute, other.attribute, StringComparison.InvariantCultureIgnoreCase) &&
                   negate == other.negate &&
                   string.Equals(op, other.op, StringComparison.InvariantCultureIgnoreCase) &&
                   ArrayComparer.AreArraysEqualByValue(values, other.values, StringComparer.InvariantCultureIgnoreCase);
        }
        
        public override bool Equals(object? obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            return Equals((Clause)obj);
        }

        public override int GetHashCode()
        {
            // values are left out of the hash. Clauses that differ only in values therefore hash
            // alike, and Equals still tells them apart.
            return HashCode.Combine(
                StringComparer.InvariantCultureIgnoreCase.GetHashCode(attribute ?? string.Empty),
                negate,
                StringComparer.InvariantCultureIgnoreCase.GetHashCode(op ?? string.Empty));
        }
    }
}
