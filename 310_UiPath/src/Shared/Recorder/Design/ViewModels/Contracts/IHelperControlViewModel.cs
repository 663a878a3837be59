namespace UiPath.Shared.Recorder.Design.ViewModels.Contracts
{
    /// <summary>
    /// The view model of the helper control that a descriptor provider shows beside a running selection.
    /// </summary>
    public interface IHelperControlViewModel
    {
    }
}
