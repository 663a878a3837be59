/*
 * Extends the edit object view model with a Version object model.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    using Models;

    public interface IEditAppAndVersionViewModel : IEditObjectViewModel
    {
        ObjectModel Version { get; }
    }
}
