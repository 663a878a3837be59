using System;
using System.Activities;

namespace UiPath.StudioCommon.ActivitiesMetadata
{
    /// <summary>
    /// An argument that a workflow's information file describes, with the placeholder expression text
    /// offered as its default.
    /// </summary>
    public class ArgumentInformation
    {
        public string Name { get; set; }

        public Type Type { get; set; }

        public ArgumentDirection Direction { get; set; }

        public bool IsRequired { get; set; }

        public string Placeholder { get; set; }
    }
}
