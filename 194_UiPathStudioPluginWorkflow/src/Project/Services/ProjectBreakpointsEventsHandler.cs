/*
 * Keeps stored breakpoints in step with project file changes: a deletion drops the breakpoints of
 * the deleted path, a rename moves them from the old location to the new one, and creating or
 * copying files changes nothing. All work is handed to the injected breakpoints service, and every
 * handler finishes synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    internal class ProjectBreakpointsEventsHandler : IFileSystemEventsService<IProjectItem>
    {
        private readonly IProjectBreakpointsService _projectBreakpointsService;

        public ProjectBreakpointsEventsHandler(IProjectBreakpointsService projectBreakpointsService)
        {
            _projectBreakpointsService = projectBreakpointsService;
        }

        public Task OnFileSystemCopied(IDictionary<string, string> copiedItems)
        {
            // Breakpoints remain in the copied file
            return Task.CompletedTask;
        }

        public void OnFileSystemCreated(IProjectItem item, string path)
        {
            // nothing to do when a file is created, the new file does not have any breakpoints yet
        }

        public Task OnFileSystemDeleted(IProjectItem item, string path, bool isFolder)
        {
            _projectBreakpointsService.RemoveBreakpoints(path);
            return Task.CompletedTask;
        }

        public Task OnFileSystemRenamed(IDictionary<string, IProjectItem> renamedItems)
        {
            foreach (var renamedItem in renamedItems)
            {
                // Each key holds the new path and each value is the item still carrying its former
                // Location, so renaming A.xaml to B.xaml moves the breakpoints from A.xaml to
                // B.xaml.
                var oldPath = renamedItem.Value.Location;
                var newPath = renamedItem.Key;
                _projectBreakpointsService.MoveBreakpoints(oldPath, newPath);
            }

            return Task.CompletedTask;
        }
    }
}
