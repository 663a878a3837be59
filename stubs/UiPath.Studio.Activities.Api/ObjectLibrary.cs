// Stand-in for the activities API's object library contracts: what an activity's object selection is
// told when it is asked to indicate a library object, and the library service that the studio hands to
// activity packages. Only what the parts use.
namespace UiPath.Studio.Activities.Api.ObjectLibrary
{
    /// <summary>The library object that an object selection is asked to indicate.</summary>
    public interface ISelectionArgs
    {
        string SourceId { get; }

        string ObjectReference { get; }

        string SelectionName { get; }
    }

    /// <summary>The object library's service, as activity packages get it from the studio.</summary>
    public interface ILibraryService
    {
    }
}
