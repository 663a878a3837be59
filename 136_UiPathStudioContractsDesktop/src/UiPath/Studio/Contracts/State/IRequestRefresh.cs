namespace UiPath.Studio.Contracts.State
{
    /// <summary>
    /// A view model that others may ask to reload, beside its own refreshes.
    /// </summary>
    public interface IRequestRefresh
    {
    }
}
