using UiPath.Platform.ObjectLibrary;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.Workflow.Services;

/// <summary>Gives the library repository of a source (the selection wizard saves through it).</summary>
public interface IRepoProvider
{
    ObjectRepository GetRepo(LibrarySourceModel source, bool createIfNotExists);
}
