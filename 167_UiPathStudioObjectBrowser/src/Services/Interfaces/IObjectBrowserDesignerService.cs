using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.ObjectBrowser.Services.Interfaces
{
    /// <summary>
    /// Shell side of the designer bridge: acts on the activities of an open workflow's designer (by the workflow's path).
    /// </summary>
    public interface IObjectBrowserDesignerService
    {
        /// <summary>Adds the activity's target to the object library.</summary>
        Task AddToLibrary(string workflow, string activityId);

        /// <summary>Refreshes the library content that the activities show.</summary>
        Task RefreshLibraryContent(string workflow, IReadOnlyCollection<string> activityIds);
    }
}
