namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>The commands that the empty start page (no document open) offers.</summary>
    public interface IEmptyTemplateCommandService
    {
    }
}
