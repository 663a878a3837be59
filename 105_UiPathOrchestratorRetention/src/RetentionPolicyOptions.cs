/*
 * Default period bounds of 1 and 180, and a default delete period of 30 that subclasses can
 * override.
 */
namespace UiPath.Orchestrator.Retention
{
    public class RetentionPolicyOptions
    {
        public int MinPeriod { get; set; } = 1;

        public int MaxPeriod { get; set; } = 180;

        public virtual int? DefaultDeletePeriod { get; set; } = 30;
    }
}
