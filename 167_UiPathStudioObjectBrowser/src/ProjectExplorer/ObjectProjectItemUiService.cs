/*
 * Adds one button to the project explorer actions of object library items and yields nothing for
 * any other item. The button is always enabled and visible. Its command calls FocusObject on the
 * browser service with null for both arguments.
 */
using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{
    public class ObjectProjectItemUiService : IObjectProjectItemUiService
    {
        private readonly IObjectBrowserShellService _browserService;
        private readonly ICommandFactory _commandFactory;
        private readonly IResourceIconsService _resourceIconsService;

        public ObjectProjectItemUiService(IObjectBrowserShellService browserService, ICommandFactory commandFactory, IResourceIconsService resourceIconsService)
        {
            _browserService = browserService;
            _commandFactory = commandFactory;
            _resourceIconsService = resourceIconsService;
        }

        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem item)
        {
            // As an iterator, this runs only when the caller enumerates, and each enumeration
            // creates a new command.
            if (item is ObjectProjectItem)
            {
                yield return new ButtonDescription
                {
                    IsEnabled = true,
                    IsVisible = true,
                    Label = Resources.GoToObjectBrowser,
                    Command = _commandFactory.CreateCommand(FocusLibrary),
                    IconBrush = _resourceIconsService.GetBrushFromKey("UIDescriptorsIcon")
                };
            }
        }

        private void FocusLibrary()
        {
            _browserService.FocusObject(null, null);
        }
    }
}
