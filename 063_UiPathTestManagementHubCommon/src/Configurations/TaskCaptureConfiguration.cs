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
}
