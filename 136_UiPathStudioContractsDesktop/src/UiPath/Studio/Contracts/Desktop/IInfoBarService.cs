namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A panel that can show an information bar above its content.
    /// </summary>
    public interface IInfoBarService
    {
    }
}
