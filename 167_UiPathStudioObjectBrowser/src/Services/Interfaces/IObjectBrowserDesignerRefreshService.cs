using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.ObjectBrowser.Services.Interfaces
{
    /// <summary>
    /// Refreshes the library content shown by the open designers' activities that refer to objects of the library.
    /// </summary>
    public interface IObjectBrowserDesignerRefreshService
    {
        /// <summary>Refreshes every activity that refers to an object of the library.</summary>
        Task RefreshLibraryContent(CancellationToken ct = default);

        /// <summary>Refreshes the activities that refer to the object (all of them when null).</summary>
        Task RefreshLibraryContent(string objectReference, CancellationToken ct = default);

        /// <summary>Refreshes the activities that refer to one of the objects.</summary>
        Task RefreshLibraryContent(IReadOnlyCollection<string> objectReferences, CancellationToken ct = default);
    }
}
