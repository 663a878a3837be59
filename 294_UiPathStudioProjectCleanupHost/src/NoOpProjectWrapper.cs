/*
 * Fills the project-wrapper role in the detached cleanup host, where no studio project is open.
 * Almost every property and method throws NotSupportedException, so any code path that reaches
 * them fails at once. Only GetExecutionInstallDirectory and GetReferencedAssemblies return values,
 * and subscribing to ProjectDependenciesChanged does nothing. The remaining events accept handlers
 * but are never raised by this class. ServiceRegistry registers it as a transient IProjectWrapper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.ProjectCleanup.Host;

internal class NoOpProjectWrapper : IProjectWrapper
{
    /// <summary>
    /// The getters throw only when read, so creating the wrapper and resolving it from the
    /// container still succeed.
    /// </summary>
    public IReadOnlyCollection<ParentDependency> Dependencies => throw new NotSupportedException();

    public bool IsTemplate => throw new NotSupportedException();

    public string ProjectPath => throw new NotSupportedException();

    public OutputType OutputType => throw new NotSupportedException();

    public ProjectProfile ProjectProfile => throw new NotSupportedException();

    public UiPath.Project.ExpressionLanguage ExpressionLanguage => throw new NotSupportedException();

    public bool ModernBehavior => throw new NotSupportedException();

    /// <summary>
    /// Handlers can be attached, but nothing in this class ever invokes these events.
    /// </summary>
    public event EventHandler<ProjectEventArgs> ProjectClosing;
    public event EventHandler<ProjectItemEventArgs> ProjectItemChanged;

    public event EventHandler<EventArgs> ProjectAvailable;

    public event EventHandler<EventArgs> ProjectLoaded;

    /// <summary>The detached host's project never changes its packages.</summary>
    public event EventHandler ProjectDependenciesChanged { add { } remove { } }

    /// <summary>
    /// Project-content queries throw; in this host the workflows to clean arrive in the init args
    /// instead.
    /// </summary>
    public Task<IReadOnlyList<string>> GetAllCSharpFiles()
    {
        throw new NotSupportedException();
    }

    public Task<IEnumerable<string>> GetAllProjectFiles()
    {
        throw new NotSupportedException();
    }

    public Task<IEnumerable<ProjectPackage>> GetAllProjectPackages()
    {
        throw new NotSupportedException();
    }

    public Task<IReadOnlyList<string>> GetAllWorkflows()
    {
        throw new NotSupportedException();
    }

    public Task<IReadOnlyList<string>> GetEntryPointWorkflows()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The folder the host runs from: the studio starts it from its own install folder, which holds the
    /// execution's core assemblies.
    /// </summary>
    public string GetExecutionInstallDirectory()
    {
        return AppDomain.CurrentDomain.BaseDirectory;
    }

    public UiPath.Project.ExpressionLanguage GetExpressionLanguage()
    {
        throw new NotSupportedException();
    }

    public bool GetModernBehavior()
    {
        throw new NotSupportedException();
    }

    public OutputType GetOutputType()
    {
        throw new NotSupportedException();
    }

    public string GetProjectName()
    {
        throw new NotSupportedException();
    }

    public string GetProjectId()
    {
        throw new NotSupportedException();
    }

    public string GetProjectPath()
    {
        throw new NotSupportedException();
    }

    public ProjectProfile GetProjectProfile()
    {
        throw new NotSupportedException();
    }

    public Task<IReadOnlyList<string>> GetReferencedAssemblies()
    {
        // An empty list instead of an exception lets callers enumerate references harmlessly; the
        // host loads real assemblies from the init args through IAssemblyResolver.
        return Task.FromResult<IReadOnlyList<string>>(new List<string>());
    }

    public TargetFramework GetTargetFramework()
    {
        throw new NotSupportedException();
    }

    public bool HasGlobalVariables()
    {
        throw new NotSupportedException();
    }

    public void UpdateBusyState(ProjectBusyState busyState)
    {
        // Busy-state updates throw as well, so no host code path may report busy state through
        // this wrapper.
        throw new NotSupportedException();
    }

    public Task TriggerProjectUpdated()
    {
        // No project-updated notification can be triggered; the call throws.
        throw new NotSupportedException();
    }
}
