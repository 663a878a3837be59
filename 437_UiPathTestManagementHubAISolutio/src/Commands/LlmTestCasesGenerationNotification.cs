/*
 * Message about a test-case generation run. It names the requirement through its project prefix,
 * object key and name, and carries the run's status and the LLM activity id. Each property is
 * marked with JProps, so it is serialized under its own C# name.
 */
using System;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using JProps = Newtonsoft.Json.JsonPropertyAttribute;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.Commands;

public class LlmTestCasesGenerationNotification : MayBeUserAwareCommandBase
{
    [JProps]
    public string ProjectPrefix { get; set; }

    [JProps]
    public string RequirementObjectKey { get; set; }

    [JProps]
    public string RequirementName { get; set; }

    [JProps]
    public ActivityStatus Status { get; set; }

    /// <summary>
    /// UserId and TenantId are overridden here only so that they carry the JProps attribute and are
    /// serialized like the other fields.
    /// </summary>
    [JProps]
    public override Guid? UserId { get; set; }
    
    [JProps]
    public override Guid? TenantId { get; set; }
    
    [JProps]
    public Guid LlmActivityId { get; set; }
}
