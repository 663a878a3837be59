/*
 * A schema field: key and value with their raw forms, a transformation, date formats, bounds,
 * linked raw elements and error state. Clone copies every field into a new element and lets the
 * key, value, transformation and date format be replaced. KeyOnly and KeyValue build elements from
 * a key alone or from a key and a value.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using System.Drawing;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationCore;

namespace UiPath.Semantic.Activities.Models;

#nullable enable

[DebuggerDisplay("Key={Key}, Value={Value}, Area={Bounds}")]
internal class SchemaElement : ISchemaElement
{
    /// <summary>
    /// RawValue keeps a flag, so a raw value set to null can be told apart from one that was never
    /// set.
    /// </summary>
    private readonly string? _rawValue;
    private readonly bool _hasRawValue;

    public SchemaElement()
    {
    }

    /// <summary>
    /// RawKey starts equal to the key, and Value starts as an empty string, not null.
    /// </summary>
    public SchemaElement(string key)
    {
        this.Key = key;
        this.RawKey = this.Key;
        this.Value = string.Empty;
    }

    public string? Key { get; init; }

    public string? Value { get; init; }

    public string? RawKey { get; set; }

    public string? RawValue
    {
        // Until RawValue is initialized it mirrors Value; once set, even to null, it returns the
        // stored value.
        get => !_hasRawValue ? this.Value : _rawValue;
        init
        {
            _hasRawValue = true;
            _rawValue = value;
        }
    }

    public string? Transformation { get; init; }

    public Rectangle Bounds { get; init; }

    public Rectangle KeyBounds { get; set; }

    public int PageIndex { get; set; }

    public IRawElement? RawLabel { get; init; }

    public virtual IRawElement? RawElement { get; init; }

    public string? DateFormat { get; set; }

    public int ExecutionPriority { get; init; }

    public int Index { get; set; }

    public string? ErrorMessage { get; init; }

    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    /// <summary>The extractors that gave the value and those that the detection recommended.</summary>
    public string[]? SubExtractors { get; set; }

    public string[]? RecommendedSubExtractors { get; set; }

    /// <summary>
    /// Set when the element has no text anchor.
    /// </summary>
    public bool IsPlaceholder { get; init; }

    /// <summary>
    /// The checked state of a radio button or checkbox; null for other elements.
    /// </summary>
    public bool? IsChecked { get; set; }

    [JsonIgnore]
    public string[]? PossibleDateFormats { get; set; }

    public ISchemaElement? CloneByKey(string key)
    {
        return this.Clone(key);
    }

    /// <summary>
    /// Optional arguments left null keep this element's values; a passed one replaces them, even
    /// when it holds null. For example, Value "5" with no raw value, cloned with value "6", gives
    /// Value "6" and RawValue "5", because the clone stores the source's RawValue.
    /// </summary>
    public virtual ISchemaElement? Clone(string? key = null,
        Optional<string?> value = null,
        Optional<string?> transformation = null,
        Optional<string?> dateFormat = null)
    {
        // The key constructor sets RawKey to the new key, but the initializer then restores the
        // source's RawKey.
        return new SchemaElement(key ?? this.Key!)
        {
            Value = value == null ? this.Value : value.Value,
            RawValue = this.RawValue,
            Transformation = transformation == null ? this.Transformation : transformation.Value,
            DateFormat = dateFormat == null ? this.DateFormat : dateFormat.Value,
            Bounds = this.Bounds,
            RawElement = this.RawElement,
            RawLabel = this.RawLabel,
            PossibleDateFormats = this.PossibleDateFormats,
            RawKey = this.RawKey,
            KeyBounds = this.KeyBounds,
            PageIndex = this.PageIndex,
            ExecutionPriority = this.ExecutionPriority,
            Index = this.Index,
            ErrorMessage = this.ErrorMessage,
            SubExtractors = this.SubExtractors,
            RecommendedSubExtractors = this.RecommendedSubExtractors,
            IsPlaceholder = this.IsPlaceholder,
            IsChecked = this.IsChecked,
        };
    }

    public static SchemaElement KeyOnly(string key) => new(key);

    public static SchemaElement KeyValue(string key, string value)
    {
        return new SchemaElement(key)
        {
            Value = value
        };
    }
}
