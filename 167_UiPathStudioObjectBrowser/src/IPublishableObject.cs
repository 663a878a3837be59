/*
 * Exposes whether a node can be published or extracted as a library, with a command for each.
 */
using UiPath.Studio.App.Desktop.MVVM.Commands;

namespace UiPath.Studio.ObjectBrowser
{
    public interface IPublishableObject
    {
        bool CanBePublished { get; }

        TaskCommand PublishCommand { get; }

        bool CanBeExtracted { get; }

        TaskCommand ExtractLibraryCommand { get; }
    }
}
