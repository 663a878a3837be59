using System.Collections.Generic;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Contracts.Recents
{
    /// <summary>
    /// The store of recent documents: those a profile kept on its own, and the shared list.
    /// </summary>
    public interface IRecentDocumentRepository
    {
        IEnumerable<IDocumentReferenceData> GetPerProfileRecentDocuments(IProfile profile);

        void Save(IEnumerable<IDocumentReferenceData> documents);
    }
}
