using System;
using UiPath.Studio.Contracts.Governance;

namespace UiPath.Studio.ObjectBrowser.Governance
{
    /// <summary>
    /// The object browser's settings that a governance policy can set or lock.
    /// </summary>
    public interface IObjectBrowserGovernanceService
    {
        /// <summary>Whether the UI descriptors are sent with the collected data.</summary>
        IGovernedValue<bool> SendUiDescriptors { get; }

        /// <summary>Raised when a policy is loaded or changes, so the governed values are read again.</summary>
        event EventHandler GovernanceStateChanged;
    }
}
