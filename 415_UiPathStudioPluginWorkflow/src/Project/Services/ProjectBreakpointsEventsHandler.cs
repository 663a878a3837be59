/*
 * Keeps breakpoints in step with project file changes. A deleted path drops its breakpoints. Each
 * renamed item has its breakpoints moved using the old path (the dictionary key) and the item's
 * new location. Copies and creations leave breakpoints untouched.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;

namespace UiPath.Studio.Plugin.Workflow.Project.Services;

internal sealed class ProjectBreakpointsEventsHandler : IFileSystemEventsService<IProjectItem>
{
    private readonly IProjectBreakpointsService _projectBreakpointsService;

    public ProjectBreakpointsEventsHandler(IProjectBreakpointsService projectBreakpointsService)
    {
        _projectBreakpointsService = projectBreakpointsService;
    }

    public Task OnFileSystemCopied(IDictionary<string, string> copiedItems) => Task.CompletedTask;

    public void OnFileSystemCreated(IProjectItem item, string path)
    { }

    /// <summary>
    /// The path is passed on as is for both files and folders, since isFolder is never read.
    /// </summary>
    public Task OnFileSystemDeleted(IProjectItem item, string path, bool isFolder)
        => _projectBreakpointsService.RemoveBreakpoints(path);

    /// <summary>
    /// Moves are awaited one at a time in dictionary order, so each starts only after the previous
    /// one has finished.
    /// </summary>
    public async Task OnFileSystemRenamed(IDictionary<string, IProjectItem> renamedItems)
    {
        foreach (var keyValuePair in renamedItems)
        {
            var newLocation = keyValuePair.Value.Location;
            var oldLocation = keyValuePair.Key;

            await _projectBreakpointsService.MoveBreakpoints(newLocation, oldLocation);
        }
    }
}
