using Abp.Events.Bus;

namespace UiPath.Orchestrator.Core.Events
{
    /// <summary>
    /// Raised after the governance of an account changed and its cached answers were dropped.
    /// </summary>
    public sealed class GovernanceChangedEventData : EventData
    {
        public GovernanceChangedEventData(string accountId)
        {
            AccountId = accountId;
        }

        public string AccountId { get; }
    }
}
