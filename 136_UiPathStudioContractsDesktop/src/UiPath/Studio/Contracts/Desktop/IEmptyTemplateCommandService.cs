using System.Windows.Input;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>The commands that the empty start page (no document open) offers.</summary>
    public interface IEmptyTemplateCommandService
    {
        /// <summary>Offers the command on the start page under the text.</summary>
        void RegisterCommand(string text, ICommand command);

        /// <summary>Takes the command off the start page.</summary>
        void UnregisterCommand(ICommand command);
    }
}
