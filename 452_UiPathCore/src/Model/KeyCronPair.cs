/*
 * Carries a job key together with its cron expression as two settable strings.
 */
namespace UiPath.Core.Model
{
    public class KeyCronPair
    {
        public string JobKey { get; set; }
        public string CronExpression { get; set; }
    }
}
