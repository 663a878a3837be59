using System;

namespace UiPath.Activities.Api.Workflow.Interfaces
{
    /// <summary>
    ///     Defines the contract for a workflow designer settings cache inner service
    /// </summary>
    public interface IWorkflowDesignSettingsCacheInnerService : IWorkflowDesignSettingsCacheService
    {
        /// <summary>
        ///     Event triggered when the view options value has be set and the value has been updated in the settings
        /// </summary>
        /// <remarks>
        ///     Subscribers reacting to this event should change their internal state but not save it. Saving would
        ///     cause an infinite loop
        /// </remarks>
        event EventHandler<OnValueUpdateRequestArgs> OnValueUpdateRequest;

        /// <summary>
        ///     Event triggered when the value has been set and the settings need to be saved in a different app domain
        /// </summary>
        event EventHandler<SaveSettingEventArgs> OnSaveRequest;
    }
}
