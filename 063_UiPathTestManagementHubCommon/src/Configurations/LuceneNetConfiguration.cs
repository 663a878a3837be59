/*
 * Configures a search index location and the fields to search, which default to three field names.
 * ShouldSerializeSearchFields uses the Newtonsoft ShouldSerialize naming convention, so
 * SearchFields is written only when it differs from the defaults. IsEmptyOrDefault reuses that
 * test.
 */
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class LuceneNetConfiguration
{
    private static readonly string[] SearchFieldsDefaultValue = new[] { "Objkey", "Name", "Label" };

    private const string IndexPathDefaultValue = null;

    /// <summary>
    /// A null array counts as differing, so it is written.
    /// </summary>
    public bool ShouldSerializeSearchFields()
    {
        return SearchFields is null || !SearchFields.SequenceEqual(SearchFieldsDefaultValue);
    }

    public bool IsEmptyOrDefault()
    {
        return IndexPath is null && !ShouldSerializeSearchFields();
    }

    [JsonProperty(nameof(IndexPath), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(IndexPathDefaultValue)]
    public string IndexPath { get; set; } = IndexPathDefaultValue;

    /// <summary>
    /// Each instance gets its own copy of the default array, so editing an element cannot change
    /// the shared array used for comparison.
    /// </summary>
    [JsonProperty(nameof(SearchFields))]
    public string[] SearchFields { get; set; } = (string[])SearchFieldsDefaultValue.Clone();
}
