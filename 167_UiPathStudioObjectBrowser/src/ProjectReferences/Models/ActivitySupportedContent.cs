namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// A content kind that an activity supports, shown under the activity by its display name.
    /// </summary>
    public class ActivitySupportedContent : ProjectReferenceModelBase
    {
        public ActivitySupportedContent(string displayName, string typeName, ActivityWithReference activity)
        {
            Name = displayName;
            TypeName = typeName;
            Activity = activity;
        }

        /// <summary>The content's name, as the library's content icons are keyed.</summary>
        public string TypeName { get; }

        public ActivityWithReference Activity { get; }
    }
}
