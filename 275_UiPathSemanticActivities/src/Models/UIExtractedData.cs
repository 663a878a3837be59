using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Newtonsoft.Json;

using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Represents the data extracted from the UI.
/// </summary>
public class UIExtractedData
{
    /// <summary>
    /// This is never null, because both constructors fall back to an empty dictionary. The public
    /// constructor copies its input with the default comparer, so later changes by the caller don't
    /// show here.
    /// </summary>
    private readonly Dictionary<string, string> _data;

    /// <summary>
    /// Iinitializes a new instance of the <see cref="UIExtractedData"/> class.
    /// </summary>
    /// <param name="data">The data to be extracted. If it's null, an empty <see cref="DataTable"/> will be generated.</param>
    /// <remarks>This constructor is used for creating empty <see cref="UIExtractedData"/> instances.</remarks>
    public UIExtractedData(Dictionary<string, string> data) => _data = data?.ToDictionary(d => d.Key, d => d.Value) ?? new();

    /// <summary>
    /// Initializes a new instance of the <see cref="UIExtractedData"/> class.
    /// </summary>
    /// <param name="schema">The schema containing the extracted data.</param>
    /// <remarks>This constructor is used after extraction process.</remarks>
    internal UIExtractedData(Schema schema)
    {
        var allSchemaElements = schema?.GetElements()?.ToArray();
        // A null schema, a null element list and an empty element list all give empty data.
        if (allSchemaElements.IsNullOrEmpty())
        {
            _data = new();
            return;
        }

        // ToDictionary throws on duplicate or null identifiers, so identifiers must be unique and
        // non-null within the schema.
        _data = allSchemaElements.ToDictionary(e => e.GetIdentifier(), e => e.Value);
    }

    /// <summary>
    /// Gets the <c>Value</c> associated to the specified <c>Key</c>. Returns null if there is no such <c>Key</c>.
    /// </summary>
    /// <param name="name">The key associated to the value to be returned.</param>
    /// <returns>The value associated to the specified key, or null if there is no such key.</returns>
    public string this[string name] => name is not null && _data.TryGetValue(name, out var value) ? value : null;

    /// <summary>
    /// Converts a <see cref="UIExtractedData"/> object into a <see cref="DataTable"/> object.
    /// </summary>
    /// <param name="data">The <see cref="UIExtractedData"/> object to be converted to <see cref="DataTable"/>.</param>
    public static implicit operator DataTable(UIExtractedData data) => data.AsDataTable();

    /// <summary>
    /// Converts the <see cref="UIExtractedData"/> to <see cref="DataTable"/>.
    /// </summary>
    /// <returns><c>DataTable</c> object containing the extracted data.</returns>
    public DataTable AsDataTable()
    {
        // This builds one column per key and a single row holding every value. With no data, the
        // table has no columns and still gets one empty row.
        var dt = new DataTable();
        _data.ForEach(kv => dt.Columns.Add(kv.Key));

        var row = dt.NewRow();
        _data.ForEach(kv => row[kv.Key] = kv.Value);

        dt.Rows.Add(row);

        return dt;
    }

    /// <summary>
    /// Converts the <see cref="UIExtractedData"/> object into a read-only dictionary.
    /// </summary>
    /// <returns>The read-only dictionary.</returns>
    public IReadOnlyDictionary<string, string> AsDictionary() => _data;

    /// <inheritdoc/>
    public string ToJson() => _data.ToJson(Formatting.Indented, useCamelCase: true);

    /// <inheritdoc/>
    public override string ToString() => string.Join(Environment.NewLine, _data.Select(kv => $"{kv.Key}: {kv.Value}"));
}
