/*
 * Queue definition as it appears in a v1 solution, tagged with its API version and the Queue kind.
 * Attributes on each property say whether it can be changed at install or is locked. They also
 * give its validation rules and its metadata type.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Orchestrator.Application.Attributes;
using UiPath.Orchestrator.AutomationSolutions.Attributes;

namespace UiPath.Orchestrator.AutomationSolutions.Resources.V1;

[Version("orchestrator.uipath.com/v1")]
[Kind(Kind.Queue)]
public class QueueDefinitionDto : SolutionResourceDto
{
    /// <summary>
    /// Required with AllowEmptyStrings false, so both null and "" fail validation.
    /// </summary>
    [PropertyEditable(Editable.Install)]
    [Required(AllowEmptyStrings = false)]
    public string Name { get; set; }

    [PropertyEditable(Editable.Install)]
    public string Description { get; set; }

    [PropertyEditable(Editable.Install)]
    [ResourceType(ResourceType.IntType)]
    public int MaxNumberOfRetries { get; set; }

    [PropertyEditable(Editable.Install)]
    [ResourceType(ResourceType.BooleanType)]
    public bool AcceptAutomaticallyRetry { get; set; }

    [PropertyEditable(Editable.Install)]
    [ResourceType(ResourceType.BooleanType)]
    public bool EnforceUniqueReference { get; set; }

    [PropertyEditable(Editable.Install)]
    [ResourceType(ResourceType.BooleanType)]
    public bool Encrypted { get; set; }

    /// <summary>
    /// This and the two schema strings after it are locked and carry the RequireValidJson marker.
    /// </summary>
    [PropertyEditable(Editable.Locked)]
    [RequireValidJson]
    public string SpecificDataJsonSchema { get; set; }

    [PropertyEditable(Editable.Locked)]
    [RequireValidJson]
    public string OutputDataJsonSchema { get; set; }


    [PropertyEditable(Editable.Locked)]
    [RequireValidJson]
    public string AnalyticsDataJsonSchema { get; set; }

    /// <summary>
    /// The range lets 0 through int.MaxValue, so a negative SLA fails validation. The same holds
    /// for RiskSlaInMinutes.
    /// </summary>
    [PropertyEditable(Editable.Install)]
    [Range(0, Int32.MaxValue)]
    [ResourceType(ResourceType.IntType)]
    public int SlaInMinutes { get; set; }

    [PropertyEditable(Editable.Install)]
    [Range(0, Int32.MaxValue)]
    [ResourceType(ResourceType.IntType)]
    public int RiskSlaInMinutes { get; set; }

    /// <summary>
    /// This and ProcessScheduleRefKey are locked reference keys with no validation attribute.
    /// </summary>
    [PropertyEditable(Editable.Locked)]
    public string ReleaseRefKey { get; set; }

    [PropertyEditable(Editable.Locked)]
    public string ProcessScheduleRefKey { get; set; }

    /// <summary>
    /// Only "Archive" or "Delete" pass validation. The install handler parses this text into a
    /// RetentionAction enum, so the two lists must agree.
    /// </summary>
    [Required(AllowEmptyStrings = false)]
    [PropertyEditable(Editable.Install)]
    [ResourceType(ResourceType.EnumType, new[] { "Archive", "Delete" })]
    [RegularExpression(@"Archive|Delete", ErrorMessage = "Action must be Delete or Archive")]
    public string RetentionAction { get; set; }

    /// <summary>
    /// Unlike the SLA fields, it has no range limit.
    /// </summary>
    [PropertyEditable(Editable.Install)]
    [ResourceType(ResourceType.IntType)]
    public int RetentionPeriod { get; set; }
}
