/*
 * Decides by object type string whether publishing or library extraction applies, and builds task
 * commands for both that get their target node from a selector delegate.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser
{
    public interface IObjectBrowserPublishService
    {
        bool AcceptsPublish(string objectType);

        bool AcceptsLibrary(string objectType);

        TaskCommand GetPublishCommand(Func<IObjectNodeModel> objectModelSelector);
        TaskCommand GetExtractLibraryCommand(Func<IObjectNodeModel> objectModelSelector);
    }
}
