/*
 * Serializable payload that starts cleanup: project path, referenced assembly paths, workflow
 * paths, target framework and a UI culture name.
 */
using System;
using UiPath.Shared;

namespace UiPath.Studio.ProjectCleanup.Host
{
    [Serializable]
    public sealed class ProjectCleanupHostServerInitArgs
    {
        public string ProjectPath { get; set; }
        public string[] Assemblies { get; set; }

        public string[] Workflows { get; set; }
        public TargetFramework TargetFramework { get; set; }
        public string UiCultureName { get; set; }
    }
}
