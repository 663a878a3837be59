/*
 * Extends target indication with library actions to add, unlink and refresh. It also gets and sets
 * an object reference string and checks compatibility by object type and content.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces;

public interface IObjectRepositoryHandler : IIndicateTargetHandler
{
    Task AddToLibrary();
    Task UnlinkFromLibrary();
    Task RefreshLibraryContent();
    string GetObjectReference();
    void SetObjectReference(string objectReference);
    bool IsObjectCompatible(string objectType, IReadOnlyCollection<string> objectContent);
}
