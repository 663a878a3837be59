namespace UiPath.Shared.Recorder.Design.Windows.Contracts
{
    /// <summary>
    /// A window that a view model shows modally and closes with a result.
    /// </summary>
    internal interface IDialogWindow
    {
        bool? DialogResult { get; set; }

        bool? ShowDialog();
    }
}
