using System;
using System.Activities;

namespace UiPath.Project
{
    /// <summary>
    /// A workflow argument as the project keeps it: names, the assembly-qualified names of the argument and
    /// value types, direction, and what the designer shows for it.
    /// </summary>
    [Serializable]
    public class WorkflowArgumentInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string ArgumentType { get; set; }

        public string Type { get; set; }

        public ArgumentDirection Direction { get; set; }

        public bool Required { get; set; }

        public bool HasDefault { get; set; }

        public string DefaultValue { get; set; }

        public string Annotation { get; set; }

        public bool IsEnum { get; set; }
    }
}
