using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// The activity types that stay editable in the designer of a mock file.
    /// </summary>
    public interface IEditableActivitiesFilter
    {
        IReadOnlyCollection<Type> GetEditableActivities();
    }
}
