using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// The "TaskCapture" section. Its keys are kept as read, so a settings file written back keeps
/// them; with none, the section counts as empty.
/// </summary>
public class TaskCaptureConfiguration
{
    [JsonExtensionData]
    public IDictionary<string, JToken> Settings { get; set; } = new Dictionary<string, JToken>();

    public bool IsEmptyOrDefault() => Settings == null || Settings.Count == 0;

    /// <summary>
    /// The settings that the attachment service reads from the section; the settings file writer
    /// keeps them among the keys above.
    /// </summary>
    [JsonIgnore] public string AppUrlPrefix { get; set; }
    [JsonIgnore] public int MaxUrlLength { get; set; }
    [JsonIgnore] public string PublishEndpointTemplate { get; set; }
    [JsonIgnore] public string PublishApproach { get; set; }
    [JsonIgnore] public bool PublishEncodeHeaders { get; set; }
    [JsonIgnore] public string DownloadEndpointTemplate { get; set; }
    [JsonIgnore] public string DownloadApproach { get; set; }
    [JsonIgnore] public string LicenceStatus { get; set; }
    /// <summary>Days from now until the licence that the capture tool is given ends.</summary>
    [JsonIgnore] public int EndDate { get; set; }
    [JsonIgnore] public string SubscriptionCode { get; set; }
    [JsonIgnore] public string ClientName { get; set; }
    [JsonIgnore] public string ProductName { get; set; }
    [JsonIgnore] public bool AllowDecisionBranching { get; set; }
    [JsonIgnore] public string[] AllowedUploadFileTypes { get; set; }
    [JsonIgnore] public string BaseFileName { get; set; }
    [JsonIgnore] public string FileEnding { get; set; }
    [JsonIgnore] public bool DeleteZipAfterExtraction { get; set; }
}
