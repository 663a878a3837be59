/*
 * Defines the per-request segmentation given to feature providers, with custom attributes carried
 * as typed values. A value is made only through the Of factories, which fill one of the string,
 * int or float slots and record which in ValueType. Equality and hashing go through the
 * invariant-culture text, ignoring case, so a value equals any object with matching text, for
 * example Of(5) equals "5" and Of(1.5f) equals "1.5".
 */
using System.Collections.Generic;

/// <summary>
/// Records which slot of a UiPathFFValue holds its value.
/// </summary>
public enum FFValueType {
        String,
        Int,
        Float
    }

namespace UiPath.Platform.FeatureFlags
{
public class UiPathFFValue
{
    public string StringValue { get; private set; }
    public int? IntValue { get; private set; }
    public float? FloatValue { get; private set; }
    public FFValueType? ValueType { get; private set; }

    public static UiPathFFValue Of(string value) => new UiPathFFValue(value);

    public static UiPathFFValue Of(int value) => new UiPathFFValue(value);

    public static UiPathFFValue Of(float value) => new UiPathFFValue(value);

    private UiPathFFValue(string value)
    {
        StringValue = value;
        ValueType = FFValueType.String;
    }
    private UiPathFFValue(int value)
    {
        IntValue = value;
        ValueType = FFValueType.Int;
    }
    private UiPathFFValue(float value)
    {
        FloatValue = value;
        ValueType = FFValueType.Float;
    }

    /// <summary>
    /// The held value as text, which the config-map operators compare and parse.
    /// </summary>
    public override string ToString() => StringValue ?? IntValue?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? FloatValue?.ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Equal to another value or to a clause value with the same text, ignoring case.
    /// </summary>
    public override bool Equals(object obj) => obj != null && string.Equals(ToString(), System.Convert.ToString(obj, System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// Hashes the same case-insensitive text that Equals compares, so equal values share a bucket;
    /// Of with a null string has null text and hashes like the empty string.
    /// </summary>
    public override int GetHashCode() => System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(ToString() ?? string.Empty);
}

public class RequestSegmentationOptions
{
    /// <summary>
    /// Unlike the other IDs, TenantId has no initializer and, like CustomOptions, stays null unless
    /// set.
    /// </summary>
    public string TenantId { get; set; }
    public string OrganizationId { get; set; } = string.Empty;
    public string UserId { get; set; } = string.Empty;
    public bool IsAnonymous { get; set; }
    public IEnumerable<KeyValuePair<string, UiPathFFValue>> CustomOptions { get; set; }
}
}
