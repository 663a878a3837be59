/*
 * Test step log shapes: an abstract base holds the logged result, comment, step details and flags,
 * and TestStepLogDto adds its own id and an optional test step id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class TestStepLogDto : TestStepLogDtoBase
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Nullable, so a step log may exist without a linked test step.
    /// </summary>
    [JsonProperty("testStepId")]
    public Guid? TestStepId { get; set; }
}

public abstract class TestStepLogDtoBase
{
    /// <summary>
    /// Serialized as the enum name, not its number.
    /// </summary>
    [JsonProperty("result")]
    [JsonConverter(typeof(StringEnumConverter))]
    public Result Result { get; set; }

    [JsonProperty("comment")]
    public string Comment { get; set; }

    [JsonProperty("hasAttachment")]
    public bool HasAttachment { get; set; }

    [JsonProperty("testCaseLogId")]
    public Guid TestCaseLogId { get; set; }

    /// <summary>
    /// Nullable here, unlike OrderNo on TestStepDto.
    /// </summary>
    [JsonProperty("orderNo")]
    public int? OrderNo { get; set; }

    [JsonProperty("actionType")]
    public string ActionType { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("expectedResult")]
    public string ExpectedResult { get; set; }
    [JsonProperty("clipboardData")]
    public string ClipboardData { get; set; }

    /// <summary>
    /// False unless the sender sets it.
    /// </summary>
    [JsonProperty("hasError")]
    public bool HasError { get; set; } = false;
}
