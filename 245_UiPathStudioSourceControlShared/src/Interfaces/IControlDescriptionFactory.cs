/*
 * Builds an action control description that ties a label and an optional icon key to a command and
 * its parameter.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    public interface IControlDescriptionFactory
    {
        ActionControlDescription CreateCommandDescription(string label, ICommandBase command, object parameter, string iconKey = null);
    }
}
