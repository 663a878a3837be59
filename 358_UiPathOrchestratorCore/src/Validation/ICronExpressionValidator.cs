namespace UiPath.Orchestrator.Core.Validation
{
    /// <summary>
    /// Tells whether a cron expression is one that the scheduler accepts.
    /// </summary>
    public interface ICronExpressionValidator
    {
        bool IsValid(string cronExpression);
    }
}
