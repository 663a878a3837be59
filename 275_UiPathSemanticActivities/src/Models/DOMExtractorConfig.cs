/*
 * Settings for DOM extraction: yes/no checkbox labels read from the camelCase "checkboxData" key,
 * and iframe id patterns for ads.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models;

internal class DOMExtractorConfig
{
    [JsonProperty("checkboxData")]
    public CheckboxData CheckboxData { get; set; } = new();
    public AdsData Ads { get; init; } = new();
}

internal class CheckboxData
{
    /// <summary>
    /// Defaults to an empty array, so it is never null unless set so.
    /// </summary>
    [JsonProperty("yesNoLabel")]
    public string[] YesNoLabel { get; set; } = Array.Empty<string>();
}

internal class AdsData
{
    public string[] IFrameIds { get; init; } = new[] { "google_ads_iframe_*" };
}
