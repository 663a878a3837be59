/*
 * Bundles the inputs handed to a service host in another application domain: the profile proxy,
 * theme, assembly container, project profile, expression language and target framework. The type
 * is serializable so it can be copied across the domain boundary. The profile proxy inside it is a
 * MarshalByRefObject, so it stays a reference back to its original domain. Omitting the framework
 * leaves it at its default value.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using System;
using UiPath.Project;
using UiPath.Project.ProjectData;

namespace UiPath.Studio.Plugin.Workflow.Shared
{
    [Serializable]
    public class AppDomainServiceHostArgs
    {
        public AppDomainServiceHostArgs(ProfileProxy profileProxy,
             Theme theme,
             IAssemblyContainer assembliesContainer,
             ProjectProfile projectProfile,
             ExpressionLanguage projectLanguage,
             UiPath.Shared.TargetFramework targetFramework = default)
        {
            ProfileProxy = profileProxy;
            Theme = theme;
            AssemblyContainer = assembliesContainer;
            ProjectProfile = projectProfile;
            ProjectLanguage = projectLanguage;
            TargetFramework = targetFramework;
        }

        public ProfileProxy ProfileProxy { get; }

        public Theme Theme { get; }

        public IAssemblyContainer AssemblyContainer { get; }

        public ProjectProfile ProjectProfile { get; }

        public ExpressionLanguage ProjectLanguage { get; }

        /// <summary>The framework the project targets (the domain registers the activities for it).</summary>
        public UiPath.Shared.TargetFramework TargetFramework { get; }
    }
}
