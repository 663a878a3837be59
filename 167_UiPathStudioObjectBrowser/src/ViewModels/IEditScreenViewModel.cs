/*
 * Extends the edit object view model by accepting a selection name.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public interface IEditScreenViewModel : IEditObjectViewModel
    {
        void SetSelectionName(string selectionName);
    }
}
