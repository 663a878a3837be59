using System;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Search
{
    /// <summary>
    /// The activity that a search result adds: equal infos (same type name and assembly-qualified
    /// name) stand for the same activity, so that it is listed once.
    /// </summary>
    [Serializable]
    public class ActivitySearchInfo : IEquatable<ActivitySearchInfo>
    {
        public ActivitySearchInfo()
        {
        }

        public ActivitySearchInfo(string activityTypeName, string activityAssemblyQualifiedName)
        {
            ActivityTypeName = activityTypeName;
            ActivityAssemblyQualifiedName = activityAssemblyQualifiedName;
        }

        public string ActivityTypeName { get; set; }

        public string ActivityAssemblyQualifiedName { get; set; }

        /// <summary>The activity's icon, for an activity whose package is not installed yet.</summary>
        public string SvgIcon { get; set; }

        public bool Equals(ActivitySearchInfo other)
            => other != null
               && ActivityTypeName == other.ActivityTypeName
               && ActivityAssemblyQualifiedName == other.ActivityAssemblyQualifiedName;

        public override bool Equals(object obj) => Equals(obj as ActivitySearchInfo);

        public override int GetHashCode()
            => ((ActivityTypeName?.GetHashCode() ?? 0) * 397) ^ (ActivityAssemblyQualifiedName?.GetHashCode() ?? 0);
    }
}
