using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// An object that an activity refers to (a placeholder holding the id when the object is missing or none is selected).
    /// </summary>
    public class ActivityObjectReference : ProjectReferenceModelBase
    {
        public ActivityObjectReference(ObjectModel objectReference, ActivityWithReference activity, ActivityObjectReferenceStatus status)
        {
            ObjectReference = objectReference;
            Activity = activity;
            Status = status;
            Name = objectReference?.Name ?? objectReference?.Reference;
        }

        public ObjectModel ObjectReference { get; }

        public ActivityWithReference Activity { get; }

        public ActivityObjectReferenceStatus Status { get; }
    }
}
