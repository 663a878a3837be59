/*
 * Asks to start an execution in a project by naming test case ids and optionally a test set, with
 * a name, description, source and source details.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateTestExecutionRequest
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("testCaseIds")]
    public IEnumerable<Guid> TestCaseIds { get; set; }
    
    /// <summary>
    /// The type is nullable, so a request without a test set leaves this null.
    /// </summary>
    [JsonProperty("testSetId")]
    public Guid? TestSetId { get; set; }
    
    [JsonProperty("sourceDetails")]
    public string SourceDetails { get; set; }
    
    [JsonProperty("name")]
    public string Name { get; set; }
    
    [JsonProperty("description")]
    public string Description { get; set; }
    
    /// <summary>
    /// The initializer supplies TestManager when the key is absent. Unlike the test set request, no
    /// Populate handling is declared here.
    /// </summary>
    [JsonProperty("source")]
    [DefaultValue(Source.TestManager)]
    public Source Source { get; set; } = Source.TestManager;
}
