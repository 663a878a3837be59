using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.ObjectBrowser.Services.FindReferences
{
    /// <summary>
    /// Finds the project's activities that refer to objects of the library, through the project's data base server.
    /// </summary>
    public interface IFindObjectReferencesService
    {
        bool IsAvailable { get; }

        /// <summary>The activities found, by the full path of their workflow file.</summary>
        Task<IDictionary<string, IReadOnlyCollection<IFindActivityWithReferenceResult>>> FindReferencesAsync(FindObjectReferencesArgs args,
            CancellationToken cancellationToken);
    }
}
