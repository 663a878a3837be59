using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// With StringEnumConverter this is written as the name, "None", "Elastic", "Built_in" or "Sql".
/// Renaming a member breaks existing JSON.
/// </summary>
public enum SearchProvider
{
    None,
    Elastic,
    Built_in,
    Sql,

    // Names the search service gives the providers: its own Lucene index is the built-in search,
    // and the test manager's search service runs on SQL full-text search.
    Lucene = Built_in,
    TestManager = Sql
}

public class SearchConfiguration
{
    /// <summary>
    /// None is the default, so search stays off unless a provider is set.
    /// </summary>
    private const SearchProvider DefaultSearchProvider = SearchProvider.None;
    /// <summary>
    /// Shortest search token accepted and the maximum number of results returned.
    /// </summary>
    private const int SearchTokenMinLengthDefaultValue = 3;
    private const int NumberSearchResultsDefaultValue = 30;

    /// <summary>
    /// Ignore handling leaves "None" out of written JSON; it comes back from the initializer on
    /// reading.
    /// </summary>
    [DefaultValue(DefaultSearchProvider)]
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty("SearchProvider", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public SearchProvider SearchProvider { get; set; } = DefaultSearchProvider;

    [DefaultValue(SearchTokenMinLengthDefaultValue)]
    [JsonProperty("SearchTokenMinLength", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int SearchTokenMinLength { get; set; } = SearchTokenMinLengthDefaultValue;

    [DefaultValue(NumberSearchResultsDefaultValue)]
    [JsonProperty("NumberSearchResults", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int NumberSearchResults { get; set; } = NumberSearchResultsDefaultValue;
    
    public bool IsEmptyOrDefault() => SearchProvider == DefaultSearchProvider && 
                                      SearchTokenMinLength == SearchTokenMinLengthDefaultValue && 
                                      NumberSearchResults == NumberSearchResultsDefaultValue;
}
