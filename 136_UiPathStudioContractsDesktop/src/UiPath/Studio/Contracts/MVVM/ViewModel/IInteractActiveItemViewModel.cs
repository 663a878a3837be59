namespace UiPath.Studio.Contracts.MVVM.ViewModel
{
    /// <summary>
    /// A view model whose active (focused) item can be opened by a double click or the Enter key.
    /// </summary>
    public interface IInteractActiveItemViewModel
    {
        /// <summary>Runs the item (as a double click or Enter on it does), in the context given.</summary>
        void ExecuteItem(object item, object context = null);
    }
}
