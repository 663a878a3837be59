/*
 * Configures SAP change-impact analysis: the attachment tags that mark impact data, the trigger
 * type, a size cap in KB, and a label prefix for each SAP object kind. Each setting starts from a
 * static default.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class SapChangeImpactAnalysisConfiguration
{
    #region Properties

    private static readonly Dictionary<string, string> LabelPrefixMapDefaultValue = new()
    {
        { "saptransaction", "TRAN" },
        { "sapprogram", "PROG" },
    };

    private const string TriggerTypeDefaultValue = "SapSessionTrigger";

    /// <summary>
    /// This set is shared by every instance that keeps the default, which is why IsEmptyOrDefault
    /// can test it by reference.
    /// </summary>
    private static readonly ISet<string> ImpactAttachmentTagsDefaultValue =
        new HashSet<string>() { "impact", "sap" };

    private const int MaxSizeInKBDefaultValue = 500;

    [JsonProperty("ImpactAttachmentTags", Required = Required.Always, ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public ISet<string> ImpactAttachmentTags { get; set; } = ImpactAttachmentTagsDefaultValue;

    [JsonProperty("TriggerType", Required = Required.Always)]
    public string TriggerType { get; set; } = TriggerTypeDefaultValue;

    /// <summary>
    /// Not marked required, so a missing key keeps 500.
    /// </summary>
    [JsonProperty("MaxSizeInKB")]
    public int MaxSizeInKB { get; set; } = MaxSizeInKBDefaultValue;


    /// <summary>
    /// Replace makes Json.NET assign a new dictionary instead of adding values into the same
    /// instance that LabelPrefixMapDefaultValue holds.
    /// </summary>
    [JsonProperty("LabelPrefixMap", Required = Required.Always, ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public Dictionary<string, string> LabelPrefixMap { get; set; } = LabelPrefixMapDefaultValue;

    public bool IsEmptyOrDefault()
    {
        // Because these are reference checks, any collection assigned by Json.NET makes the result
        // false, even one with identical content, since Replace always supplies a new instance.
        var isEmptyOrDefault = ReferenceEquals(ImpactAttachmentTags, ImpactAttachmentTagsDefaultValue) && TriggerType == TriggerTypeDefaultValue && MaxSizeInKB == MaxSizeInKBDefaultValue && ReferenceEquals(LabelPrefixMap, LabelPrefixMapDefaultValue);
        return isEmptyOrDefault;
    }
    #endregion
}
