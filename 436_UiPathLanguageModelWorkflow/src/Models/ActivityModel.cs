/*
 * Describes one activity of the YAML text model. Since it is itself a ParameterModel, an activity
 * can appear as a parameter value inside another activity's Params.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.Models;

public class ActivityModel : ParameterModel
{
    /// <summary>
    /// This property is read and written under the YAML key activity, and Id likewise uses the key
    /// id.
    /// </summary>
    [YamlMember(Alias = "activity")]
    public string Type { get; set; }

    [YamlMember(Alias = "id")]
    public string Id { get; set; }

    public string Thought { get; set; } = "Empty";
    public string DisplayName { get; set; } = "Empty";
    public IDictionary<string, ParameterModel> Params { get; set; } = new ConcurrentDictionary<string, ParameterModel>();

    public bool IsDynamic { get; set; }

    public bool IsConfigured { get; set; }

    public string Configuration { get; set; }

    public string DynamicActivityDetails { get; set; }

    public string UiPathActivityTypeId { get; set; }

    public bool? CurrentActivity { get; set; }
}
