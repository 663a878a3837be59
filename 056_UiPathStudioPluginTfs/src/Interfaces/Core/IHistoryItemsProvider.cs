using System.Collections.Generic;
using UiPath.Studio.SourceControl.Shared.Models;

namespace UiPath.Studio.Plugin.Tfs.Interfaces.Core
{
    /// <summary>
    /// Lists the changesets under a path; a null path lists the whole collection.
    /// </summary>
    public interface IHistoryItemsProvider
    {
        IReadOnlyCollection<HistoryItem> Enumerate(IWorkspace workspace, string path = null);
    }
}
