namespace UiPath.Studio.SourceControl.Contracts.Desktop.ViewModels
{
    /// <summary>
    /// A dashboard button that a source control provider offers (add, disconnect); no caller reads
    /// its members yet.
    /// </summary>
    public class SourceControlDashboardButton
    {
    }
}
