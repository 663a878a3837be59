/*
 * Holds the fields for adding one step to a test case at an order number, with action type,
 * expected result, clipboard data and description.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateTestStepRequest
{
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
    
    /// <summary>
    /// DataAnnotations validation fails on null but accepts an empty string, so a step may have a
    /// blank description but not a missing one.
    /// </summary>
    [JsonProperty("description")]
    [Required(AllowEmptyStrings = true)]
    public string Description { get; set; }
}
