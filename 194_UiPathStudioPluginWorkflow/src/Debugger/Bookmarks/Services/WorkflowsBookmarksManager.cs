/*
 * Sets the enabled flag on workflow bookmarks, either for the bookmarks of one document or for
 * every list held in the location map it shares with its base manager.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Bookmarks.Models;
using CollectionExtensions = UiPath.Shared.Extensions.CollectionExtensions;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Bookmarks.Services;

internal class WorkflowsBookmarksManager<T>(Dictionary<string, IEnumerable<T>> bookmarksMap, ExpressionLanguage? expressionLanguage) : WorkflowsLocationsManager<T>(bookmarksMap, expressionLanguage)
    where T : WorkflowBookmark
{
    public void SetState(IDocument document, bool isEnabled)
    {
        // Copying the sequence from Get into a list lets List.ForEach set the flag on each
        // bookmark.
        Get(document).ToList().ForEach(b => b.IsEnabled = isEnabled);
    }

    public void SetState(bool isEnabled)
    {
        foreach (var bookmarks in _locationsMap.Values)
        {
            // The aliased extension ForEach runs on each map value directly, because an
            // IEnumerable has no ForEach of its own.
            CollectionExtensions.ForEach(bookmarks, b => b.IsEnabled = isEnabled);
        }
    }
}
