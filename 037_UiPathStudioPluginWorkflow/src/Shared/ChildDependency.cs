/*
 * Serializable record of a dependency's name and its level.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Shared
{
    [Serializable]
    public class ChildDependency
    {
        public string Name { get; set; }

        public int Level { get; set; }
    }
}
