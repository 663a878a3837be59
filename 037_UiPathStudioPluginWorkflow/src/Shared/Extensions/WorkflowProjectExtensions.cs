/*
 * Extensions that list a project's workflow file locations and detect test items. Both listing
 * methods walk the project tree through GetFilteredProjectItems. They keep workflow file items
 * whose location has a workflow extension and that pass an optional filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Shared.Extensions
{
    public static class WorkflowProjectExtensions
    {
        public static IReadOnlyCollection<string> GetAllWorkflowFiles(this IProject project, Func<IWorkflowFileProjectItem, bool> filter = null)
        {
            // A null filter becomes accept-all, so only the item type and the file extension
            // decide.
            if (filter == null)
            {
                filter = (_) => true;
            }

            // ToList materializes the locations once, so the returned collection doesn't repeat
            // the tree walk.
            return project.GetFilteredProjectItems(item =>
                                                       item is IWorkflowFileProjectItem workflow &&
                                                       item.Location.HasWorkflowExtension() &&
                                                       filter(workflow))
                .ToList();
        }

        public static IReadOnlyCollection<string> GetAllNotIgnoredWorkflowFiles(this IProject project)
        {
            // For a null item, `?.` yields null, `!` keeps it null, and `?? false` drops the item.
            // Otherwise items whose IsIgnored is true are excluded.
            return project.GetAllWorkflowFiles(item => !item?.IsIgnored ?? false);
        }

        public static bool ContainsTestAutomationItems(this IProject project, IEnumerable<IDocument> documents)
        {
            // Null or empty input returns false without walking the project tree.
            if (documents == null || !documents.Any())
            {
                return false;
            }

            // Test items are matched to documents by exact, case-sensitive string equality of
            // FilePath and Location.
            return project.Root.GetProjectItems(a => a is ITestItem).Any(a => documents.Any(x => x.FilePath == a.Location));
        }

        private static IEnumerable<string> GetFilteredProjectItems(this IProject project, Predicate<IProjectItem> predicate)
        {
            return project.Root.GetProjectItems(predicate).Select(wf => wf.Location).AsEnumerable();
        }
    }
}
