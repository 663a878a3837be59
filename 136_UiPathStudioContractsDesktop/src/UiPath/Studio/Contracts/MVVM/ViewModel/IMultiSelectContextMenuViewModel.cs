namespace UiPath.Studio.Contracts.MVVM.ViewModel
{
    /// <summary>
    /// A view model whose context menu offers actions for one or several selected items.
    /// </summary>
    public interface IMultiSelectContextMenuViewModel
    {
    }
}
