using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Core.CommonServices;

/// <summary>
/// The application state that every studio shares: edits are allowed where file operations are
/// and the licence is not restricted, and the project can be edited while one is open and edits
/// are allowed. Opening or closing a project raises the change of both.
/// </summary>
public abstract class ApplicationStateServiceBase : NotifyPropertyChangedImpl, IApplicationStateService
{
    private readonly IProjectService _projectService;

    protected ApplicationStateServiceBase(IProjectService projectService)
    {
        _projectService = projectService;
        _projectService.ProjectOpened += (_, _) => OnProjectChanged();
        _projectService.ProjectClosed += (_, _) => OnProjectChanged();
    }

    public abstract bool IsRestricted { get; }

    public abstract bool AllowFileOperations { get; }

    public virtual bool AllowEditOperations => AllowFileOperations && !IsRestricted;

    public bool CanEditProject() => _projectService.CurrentProject != null && AllowEditOperations;

    public virtual Task Shutdown() => Task.CompletedTask;

    private void OnProjectChanged()
    {
        OnPropertyChanged(nameof(AllowEditOperations));
        OnPropertyChanged(nameof(AllowFileOperations));
    }
}
