using UiPath.ClipboardAI.ViewModels.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    /// <summary>
    /// The view model of the main toolbar window, with or without the ribbon; the app disposes it on exit.
    /// </summary>
    internal interface IToolbarWindowViewModel : IWindowViewModel
    {
    }
}
