using System;

namespace UiPath.Activities.Api.Workflow.Interfaces
{
    /// <summary>
    ///     The workflow designer's settings as the activities read them, kept in memory; its inner service
    ///     (<see cref="IWorkflowDesignSettingsCacheInnerService"/>) tells when a value changes or must be saved.
    /// </summary>
    public interface IWorkflowDesignSettingsCacheService
    {
    }

    /// <summary>
    ///     A settings value was set and updated in the settings: subscribers change their state to it.
    /// </summary>
    public class OnValueUpdateRequestArgs : EventArgs
    {
    }

    /// <summary>
    ///     A settings value was set and must be saved in another application domain.
    /// </summary>
    public class SaveSettingEventArgs : EventArgs
    {
    }
}
