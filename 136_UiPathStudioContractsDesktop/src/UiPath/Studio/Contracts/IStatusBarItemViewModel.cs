namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A view model that a plug-in hands to the studio's status bar.
    /// </summary>
    public interface IStatusBarItemViewModel
    {
    }
}
