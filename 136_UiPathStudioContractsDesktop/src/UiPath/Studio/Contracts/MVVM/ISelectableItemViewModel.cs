namespace UiPath.Studio.Contracts.MVVM
{
    /// <summary>A view model with one selected item, that the view binds both ways.</summary>
    public interface ISelectableItemViewModel<T>
    {
        T SelectedItem { get; set; }
    }
}
