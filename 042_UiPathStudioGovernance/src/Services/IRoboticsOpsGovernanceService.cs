namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// The server's governance policy and the rule processors of its categories.
    /// </summary>
    public interface IRoboticsOpsGovernanceService
    {
        string PolicyContent { get; }

        IRuleProcessor GetRuleProcessor<T>();

        void RegisterRuleProcessor<T>(IRuleProcessor ruleProcessor);
    }
}
