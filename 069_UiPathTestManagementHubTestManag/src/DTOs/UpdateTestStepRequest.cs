/*
 * Request updating a test step's name, description, test case, order, action type, expected result
 * and clipboard data.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateTestStepRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// DataAnnotations validation rejects a null description but accepts an empty string.
    /// </summary>
    [JsonProperty("description")]
    [Required(AllowEmptyStrings = true)]
    public string Description { get; set; }

    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }

    [JsonProperty("orderNo")]
    public int OrderNo { get; set; }

    [JsonProperty("actionType")]
    public string ActionType { get; set; }

    [JsonProperty("expectedResult")]
    public string ExpectedResult { get; set; }

    [JsonProperty("clipboardData")]
    public string ClipboardData { get; set; }
}
