/*
 * Metadata holding the time zone and cron expression of a time trigger binding.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Solutions.Core.Abstractions.Bindings;

namespace UiPath.ResourceBuilder.Models.Bindings;

public sealed class TimeTriggerMetadata : BaseMetadata
{
    public string TimeZone { get; set; }
    public string CronExpression { get; set; }
}
