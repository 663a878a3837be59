/*
 * Holds the result of one detection: its technology, plain elements and tables, raw elements,
 * image and timing. Elements and tables are formatted both in the constructor and in Clone. A hash
 * of their lowercased keys is cached until Clone resets it. IsEmpty depends on the technology, and
 * Dispose releases the detection data when it is disposable.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationCore;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models;

#nullable enable

internal class Schema : IDisposable
{
    private int? _keysHashCode;

    /// <summary>
    /// Set once per instance; MemberwiseClone copies it, so a clone has the same Id as its source.
    /// </summary>
    [JsonIgnore] public string Id { get; } = Guid.NewGuid().ToString();

    public Schema(DetectionTypeData type,
        IEnumerable<SchemaElement>? elements = null,
        IEnumerable<SchemaElementTable>? tables = null,
        IEnumerable<IRawElement>? rawElements = null)
    {
        this.DetectionTypeData = type;

        this.PlainElements = elements.FormatElements()?.Cast<SchemaElement>().ToArray();
        this.Tables = tables.FormatTables()?.ToArray();
        this.RawElements = rawElements?.ToArray();
    }

    public Schema(DetectionType type,
        IEnumerable<SchemaElement>? elements = null,
        IEnumerable<SchemaElementTable>? tables = null,
        IEnumerable<IRawElement>? rawElements = null) :
        this(new DetectionTypeData(type), elements, tables, rawElements)
    {
    }

    public Schema()
    {
    }

    private SchemaElementTable[]? _tables;

    public DetectionTypeData DetectionTypeData { get; init; }

    public DetectionType Technology => this.DetectionTypeData.DetectionType;

    [JsonProperty("Elements")]
    public SchemaElement[]? PlainElements { get; private set; }

    /// <summary>
    /// Backed by a field so that Clone can replace the tables on the copy despite the init-only
    /// setter.
    /// </summary>
    public SchemaElementTable[]? Tables { get => _tables; init => _tables = value; }

    public IRawElement[]? RawElements { get; private set; }

    public string? ImageBase64 { get; set; }

    public Rectangle ImageArea { get; set; }

    [JsonIgnore] public IDetectionData? DetectionData { get; set; }

    public double DetectionTime { get; set; }

    /// <summary>When the detection of this schema began and (once it is done) ended.</summary>
    [JsonIgnore] public DateTime DetectionStartTime { get; set; }

    [JsonIgnore] public DateTime? DetectionEndTime { get; set; }

    [JsonIgnore] public IUiNodeX? Node { get; set; }

    [JsonIgnore] public bool IsEmpty => this.GetIsEmpty();

    [JsonProperty("Metadata", NullValueHandling = NullValueHandling.Ignore)]
    public object? JsonData { get; set; }

    public bool IsLazy { get; set; }

    [JsonIgnore]
    public IndicateElementData? IndicateElementData { get; set; }

    /// <summary>
    /// Only the detection data is released, and a clone shares that object with its source.
    /// </summary>
    public void Dispose()
    {
        if (this.DetectionData is IDisposable disposableDetectioData)
        {
            disposableDetectioData.Dispose();
        }
    }

    /// <summary>
    /// Keys are lowercased and sorted, so their order and case do not change the hash. For example,
    /// elements Name and age give the entry "Elements: age,name". Each table adds one entry with
    /// its key as is and its sorted lowercased columns, in table order.
    /// </summary>
    public int GetKeysHashCode()
    {
        if (this._keysHashCode == null)
        {
            var keysList = new List<string>();
            if (this.PlainElements != null)
            {
                keysList.Add("Elements: " + string.Join(",", this.PlainElements.Select(e => e.Key.ToLowerInvariant()).OrderBy(key => key)));
            }
            if (this.Tables != null)
            {
                var tablesList = this.Tables
                        .Select(e => e.Key + ": " + string.Join(",", e.GetColumns().Select(column => column.ToLowerInvariant()).OrderBy(col => col)))
                        .ToList();
                keysList.AddRange(tablesList);
            }

            this._keysHashCode = keysList.GetStringArrayHashCode();
        }

        return (int)this._keysHashCode;
    }

    /// <summary>
    /// A null Optional means the argument was not passed, and the source's value is kept; a passed
    /// Optional replaces it, even when it holds null.
    /// </summary>
    public Schema? Clone(Optional<IEnumerable<SchemaElement>?> plainElements = null, Optional<IEnumerable<IRawElement>?> rawElements = null, Optional<IEnumerable<SchemaElementTable>?> tables = null)
    {
        Schema? schema = (Schema?)this.MemberwiseClone();
        if (schema != null)
        {
            // Passed elements are formatted, and a null formatting result becomes an empty array.
            schema.PlainElements = plainElements != null ? plainElements.Value.FormatElements()?.Cast<SchemaElement>().ToArray() ?? [] : PlainElements;
            // Raw elements always get a fresh array, or stay null.
            schema.RawElements = rawElements != null ? rawElements.Value?.ToArray() : RawElements?.ToArray();
            // Passed tables are formatted as the constructor's are; if nothing is passed, the array is shared.
            schema._tables = tables != null ? tables.Value.FormatTables()?.ToArray() : Tables;
            // Reset so that the hash is recomputed from the clone's own keys.
            schema._keysHashCode = default;

            return schema;
        }

        return default;
    }

    /// <summary>
    /// SingleInput schemas count only raw elements; any other technology is empty only when both
    /// plain elements and tables are null or empty.
    /// </summary>
    private bool GetIsEmpty()
    {
        if (Technology == DetectionType.SingleInput)
        {
            return this.RawElements == null || this.RawElements.Length == 0;
        }

        return (this.PlainElements.IsNullOrEmpty()) && this.Tables.IsNullOrEmpty();
    }
}
