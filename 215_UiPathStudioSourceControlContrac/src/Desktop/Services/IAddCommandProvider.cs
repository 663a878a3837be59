namespace UiPath.Studio.SourceControl.Contracts.Desktop.Services
{
    /// <summary>
    /// Supplies the commands that a provider offers for adding a project to source control.
    /// </summary>
    public interface IAddCommandProvider
    {
    }
}
