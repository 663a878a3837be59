/*
 * Holds a job key together with its cron expression string; neither value is validated.
 */
namespace UiPath.Orchestrator.Core.Services
{
    public class KeyCronPair
    {
        public string JobKey { get; set; }

        public string CronExpression { get; set; }
    }
}
