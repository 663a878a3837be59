/*
 * Extends IUserDesignContext with an asynchronous initialization step and is visible only inside
 * this assembly.
 */
using System.Activities.ViewModels.Interfaces;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Widgets.SolutionResource.Services;

internal interface IUserDesignContextService : IUserDesignContext
{
    Task InitializeAsync();
}
