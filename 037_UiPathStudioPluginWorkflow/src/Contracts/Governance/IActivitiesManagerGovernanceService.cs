using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Governance
{
    /// <summary>
    /// What a governance policy says about the activities panel: whether developer activities may
    /// be shown, and the activities it hides.
    /// </summary>
    public interface IActivitiesManagerGovernanceService
    {
        bool AllowShowDeveloper { get; }

        List<string> HiddenActivities { get; }
    }
}
