/*
 * Carries what is needed to set up an application domain for a project: assembly paths, project
 * profile, expression language and target framework. The values are either passed in directly,
 * with the framework left at its default when omitted, or read from a workflow project model. In
 * the second case the model is also cast to IProject to get the referenced assemblies and the
 * framework.
 */
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Project;
using UiPath.Project.ProjectData;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Shared
{
    public class AppDomainArgs
    {
        public AppDomainArgs(string[] assemblyPaths, ProjectProfile profile, ExpressionLanguage language,
            UiPath.Shared.TargetFramework targetFramework = default)
        {
            AssemblyPaths = assemblyPaths;
            ProjectProfile = profile;
            ExpressionLanguage = language;
            TargetFramework = targetFramework;
        }

        public AppDomainArgs(IWorkflowProjectModel project)
        {
            // The model must also implement IProject or the cast throws, and ToArray takes a copy,
            // so later changes to the references do not show up here.
            AssemblyPaths = ((IProject)project).ReferencedAssemblies.ToArray();
            ProjectProfile = project.ProjectProfile;
            ExpressionLanguage = project.ExpressionLanguage;
            TargetFramework = ((IProject)project).TargetFramework;
        }

        public string[] AssemblyPaths { get; }

        public ProjectProfile ProjectProfile { get; }

        public ExpressionLanguage ExpressionLanguage { get; }

        /// <summary>The framework the project targets.</summary>
        public UiPath.Shared.TargetFramework TargetFramework { get; }
    }
}
