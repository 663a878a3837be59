namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>A view model told when its view is shown or hidden, to defer its work while hidden.</summary>
    public interface IUiVisibilityHandler
    {
        void NotifyUiVisibilityChanged(bool isVisible);
    }
}
