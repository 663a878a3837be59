using UiPath.Studio.Contracts.Governance;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Service which can be used to check Source Control provider Studio governance rules.
    /// </summary>
    /// <remarks>The primary purpose of this service is to provide a cached value
    /// that can be accessed in efficient ways, avoiding constant re-evaluation
    /// of governance rules.</remarks>
    public interface ISourceControlGovernanceService
    {
        /// <summary>
        /// Governed property which indicates whether modifications
        /// made in Studio should be commited (checked-in) to the remote
        /// provider, or not
        /// </summary>
        IGovernedValue<bool> CheckInBeforePublish { get; }

        /// <summary>
        /// Triggered when the governance state changes for any of the
        /// governed values described by this service
        /// </summary>
        event System.EventHandler GovernanceStateChanged;
    }
}
