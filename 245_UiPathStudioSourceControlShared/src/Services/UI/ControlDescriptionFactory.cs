/*
 * Builds the button descriptions used for source-control actions, which are always enabled and
 * visible. The icon brush is resolved from the icon service only when an icon key is given.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Shared.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class ControlDescriptionFactory : IControlDescriptionFactory
    {
        private readonly IResourceIconsService _resourceIconsService;

        public ControlDescriptionFactory(IResourceIconsService resourceIconsService)
        {
            _resourceIconsService = resourceIconsService;
        }
        
        public ActionControlDescription CreateCommandDescription(string label, ICommandBase command, object parameter, string iconKey = null)
        {
            return new ButtonDescription
            {
                IsEnabled = true,
                IsVisible = true,
                Label = label,
                Command = command,
                CommandParameter = parameter,
                IconBrush = iconKey != null 
                    ? _resourceIconsService.GetBrushFromKey(iconKey) 
                    : null
            };
        }
    }
}
