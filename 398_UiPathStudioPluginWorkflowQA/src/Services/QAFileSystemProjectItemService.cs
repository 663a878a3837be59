/*
 * Keeps test case data variation references in step with file system changes in the current
 * workflow project. On a rename, it rewrites the stored relative data variation path of each test
 * case whose resolved path matches a renamed item's location. It saves the project only if
 * something changed. When a test case that has a data variation file is deleted, the data
 * variation service is asked to remove it. Copy and create events are ignored.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using IWorkflowProjectModel = UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IWorkflowProjectModel;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class QAFileSystemProjectItemService : IFileSystemEventsService<IProjectItem>
    {
        private readonly IProjectService _projectService;
        private readonly IDataVariationService _dataVariationService;

        public QAFileSystemProjectItemService(IProjectService projectService,
                                              IDataVariationService dataVariationService)
        {
            _projectService = projectService;
            _dataVariationService = dataVariationService;
        }

        public async Task OnFileSystemRenamed(IDictionary<string, IProjectItem> renamedItems)
        {
            // Only a WorkflowProjectModel carries test case file info; any other project, or no
            // current project, leaves the rename unhandled.
            if (!(_projectService.CurrentProject is WorkflowProjectModel project))
            {
                return;
            }

            if (RemapDataVariationReference(project, renamedItems))
            {
                await _projectService.SaveAsync(project);
            }
        }

        /// <summary>
        /// For each rename entry, each test case's stored relative path is resolved against the
        /// project directory and compared with the entry value's location. Matching test cases get
        /// the entry key, made relative to the project directory, as their new path. Returns
        /// whether any test case was updated, so a rename that changes nothing causes no save.
        /// </summary>
        private bool RemapDataVariationReference(WorkflowProjectModel project, IDictionary<string, IProjectItem> renamedItems)
        {
            var remapped = false;

            foreach (var item in renamedItems)
            {
                // Test cases with no data variation path are filtered out before Path.Combine is
                // called.
                var dataVariations = project.GetAllFileInfo<TestCaseFileInfo>()
                                            .Where(f => !string.IsNullOrEmpty(f.DataVariationFilePath) &&
                                                         (Path.Combine(project.Directory, f.DataVariationFilePath)).IsPathEqual(item.Value.Location));

                foreach (var d in dataVariations)
                {
                    d.DataVariationFilePath = item.Key.MakeRelative(project.Directory);
                    remapped = true;
                }
            }

            return remapped;
        }

        public Task OnFileSystemCopied(IDictionary<string, string> copiedItems)
        {
            return Task.CompletedTask;
        }

        public void OnFileSystemCreated(IProjectItem item, string path)
        {
        }

        public Task OnFileSystemDeleted(IProjectItem item, string path, bool isFolder)
        {
            var testCaseProjectItem = item as TestCaseFileProjectItem;
            // Only test case items with a non-empty data variation file name trigger removal;
            // other items, including folders, fall through.
            if (testCaseProjectItem != null && !string.IsNullOrEmpty(testCaseProjectItem.DataVariationFileName))
            {
                _dataVariationService.RemoveDataVariation(_projectService.CurrentProject as IWorkflowProjectModel, testCaseProjectItem.DataVariationFileName);
            }
            return Task.CompletedTask;
        }
    }
}
