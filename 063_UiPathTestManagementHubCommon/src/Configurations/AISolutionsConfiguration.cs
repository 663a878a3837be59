/*
 * Holds the AI test-generation settings read from JSON. The defaults are 15 test cases, a purge
 * schedule of 43200 seconds (12 hours) and a purge timeout of 600 seconds. IsEmptyOrDefault
 * reports whether every value still equals those defaults and no model name is set.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class AISolutionsConfiguration
{
    private const int MaxTestCaseCountDefaultValue = 15;
    private const double PurgeExpiredActivitiesScheduleDurationInSecondsDefaultValue = 43200.00000;
    private const double PurgeExpiredActivitiesTimeoutDurationInSecondsDefaultValue = 600.00000;

    /// <summary>
    /// The doubles are compared exactly, which holds for untouched properties because their
    /// initializers are the same literals as the constants.
    /// </summary>
    public bool IsEmptyOrDefault() =>
        MaxAITestCaseCount == MaxTestCaseCountDefaultValue &&
        PurgeExpiredActivitiesScheduleDurationInSeconds == PurgeExpiredActivitiesScheduleDurationInSecondsDefaultValue &&
        PurgeExpiredActivitiesTimeoutDurationInSeconds == PurgeExpiredActivitiesTimeoutDurationInSecondsDefaultValue &&
        AIGenerateTestCaseModelName == null;

    /// <summary>
    /// Required.Always makes Json.NET reject input that omits a key or gives it null, so the
    /// initializers below survive only when the object is built in code.
    /// </summary>
    [JsonProperty("AIGenerateTestCaseModelName", Required = Required.Always)]
    public string AIGenerateTestCaseModelName { get; set; }

    [JsonProperty("MaxAITestCaseCount", Required = Required.Always)]
    public int MaxAITestCaseCount { get; set; } = MaxTestCaseCountDefaultValue;

    [JsonProperty("PurgeExpiredActivitiesScheduleDurationInSeconds", Required = Required.Always)]
    public double PurgeExpiredActivitiesScheduleDurationInSeconds { get; set; } = 43200.00000;

    [JsonProperty("PurgeExpiredActivitiesTimeoutDurationInSeconds", Required = Required.Always)]
    public double PurgeExpiredActivitiesTimeoutDurationInSeconds { get; set; } = 600.00000;
}
