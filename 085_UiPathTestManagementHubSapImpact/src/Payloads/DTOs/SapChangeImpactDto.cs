/*
 * Newtonsoft.Json shapes for the SAP change-impact JSON: a context map and a list of trigger
 * entries.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Sap.ImpactAnalysis.Payloads.DTOs;

public class SapChangeImpactDto
{
    [JsonProperty("context")]
    public Dictionary<string, string> Context { get; set; }
    
    [JsonProperty("data")]
    public List<SapChangeImpactData> Data { get; set; }
}

public class SapChangeImpactData
{
    [JsonProperty("triggerType")]
    public string TriggerType { get; set; }
    
    [JsonProperty("triggerName")]
    public string TriggerName { get; set; }
    
    [JsonProperty("session")]
    public string Session { get; set; }
    
    /// <summary>
    /// Bound from the JSON "args" object; the handler lowercases these keys for prefix lookup.
    /// </summary>
    [JsonProperty("args")]
    public Dictionary<string, string> labels { get; set; }
}
