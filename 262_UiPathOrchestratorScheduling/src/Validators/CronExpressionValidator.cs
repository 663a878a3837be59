using Quartz;
using UiPath.Orchestrator.Core.Validation;

namespace UiPath.Orchestrator.Scheduling.Validators
{
    /// <summary>
    /// Validates cron expressions with the scheduler's own parser; null or empty is invalid.
    /// </summary>
    public class CronExpressionValidator : ICronExpressionValidator
    {
        public bool IsValid(string cronExpression) =>
            !string.IsNullOrWhiteSpace(cronExpression) && CronExpression.IsValidExpression(cronExpression);
    }
}
