namespace UiPath.Studio.Contracts.MVVM.ViewModel
{
    /// <summary>
    /// A view model whose active (focused) item can be opened by a double click or the Enter key.
    /// </summary>
    public interface IInteractActiveItemViewModel
    {
    }
}
