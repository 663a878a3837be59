using System;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Search
{
    /// <summary>
    /// A panel that can be asked to come forward; its window listens to ActivateTriggered.
    /// </summary>
    public interface ITriggerActivate
    {
        event EventHandler ActivateTriggered;

        void Activate();
    }
}
