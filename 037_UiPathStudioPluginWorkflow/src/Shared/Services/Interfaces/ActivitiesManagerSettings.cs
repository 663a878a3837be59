using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// The activities manager's governed settings, sent from the shell to the project process.
    /// </summary>
    public class ActivitiesManagerSettings
    {
        public bool AllowShowDeveloper { get; set; }

        public List<string> HiddenActivities { get; set; }
    }
}
