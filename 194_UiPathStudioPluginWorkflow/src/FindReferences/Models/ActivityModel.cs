using System;

namespace UiPath.Studio.Plugin.Workflow.FindReferences.Models
{
    /// <summary>
    /// An activity type whose uses are searched for: every activity of the class name is a
    /// reference, whichever workflow it sits in.
    /// </summary>
    [Serializable]
    public class ActivityModel
    {
        public string Name { get; set; }

        public string ClassName { get; set; }
    }
}
