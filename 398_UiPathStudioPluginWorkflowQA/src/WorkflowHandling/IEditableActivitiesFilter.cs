using System;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.QA.WorkflowHandling
{
    /// <summary>
    /// Gets the list of activities that can be edited in designer.
    /// </summary>
    public interface IEditableActivitiesFilter
    {
        /// <summary>
        /// Registers the activity type.
        /// </summary>
        /// <param name="type">The activity type.</param>
        void RegisterEditableActivity(Type type);

        /// <summary>
        /// Gets the list of activities that can be edited.
        /// </summary>
        /// <returns>The list of edittable activities.</returns>
        IReadOnlyCollection<Type> GetEditableActivities();
    }
}
