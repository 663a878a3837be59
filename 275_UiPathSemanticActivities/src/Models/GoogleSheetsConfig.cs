/*
 * Holds spreadsheet API credentials, scopes, the app name, range selectors and domains, serialized
 * with Json.NET.
 */
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Attributes;

namespace UiPath.Semantic.Activities.Models;

internal class GoogleSheetsConfig
{
    private static readonly string[] s_defaultScopes = { "https://www.googleapis.com/auth/spreadsheets" };

    public string ClientId { get; set; }
    [Encrypted] public string ClientSecret { get; set; }
    /// <summary>
    /// Json.NET skips this property, so a deserialized instance keeps the shared default scope
    /// array, the same array that every instance starts with.
    /// </summary>
    [JsonIgnore] public string[] Scopes { get; set; } = s_defaultScopes;
    public string AppName { get; set; }
    [JsonProperty("Selectors")] public string[] SelectedRangeElementSelectors { get; set; }
    public string[] Domains { get; set; }
}
