/*
 * Release retention policy options, with the delete period defaulting to 120 days.
 */
using UiPath.Orchestrator.Retention.Abstractions.Models;

namespace UiPath.Orchestrator.Retention.Releases;

public class ReleaseRetentionPolicyOptions : RetentionPolicyOptions
{
    public override int? DefaultDeletePeriod { get; set; } = 120;
}
